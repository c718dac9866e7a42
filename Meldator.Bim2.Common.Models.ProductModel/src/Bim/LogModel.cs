using System.Collections.Generic;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim
{
    /// <summary>
    /// Log model present in the bim model
    /// </summary>
    public sealed class LogModel
    {
        /// <summary>
        /// Gets or sets the high warning list
        /// </summary>
        public List<string> High { get; set; }
        
        /// <summary>
        /// Gets or sets the medium warning list
        /// </summary>
        public List<string> Medium { get; set; }
        
        /// <summary>
        /// Gets or sets the low warning list
        /// </summary>
        public List<string> Low { get; set; }
    }
}
