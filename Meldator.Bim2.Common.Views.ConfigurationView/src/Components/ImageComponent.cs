using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Meldator.Bim2.Common.Views.ConfigurationView.Components
{
    /// <summary>
    /// A picture row's image, read from the configuration pictures of the data package.
    /// </summary>
    public class ImageComponent : Image
    {
        /// <summary>
        /// The folder the pictures are read from.
        /// </summary>
        public static string PicturesPath { get; set; } = string.Empty;

        public ImageComponent(string picture)
        {
            var file = Path.Combine(PicturesPath, picture ?? string.Empty);
            if (File.Exists(file))
            {
                Source = new BitmapImage(new Uri(Path.GetFullPath(file), UriKind.Absolute));
            }
            MaxHeight = 160;
        }
    }
}
