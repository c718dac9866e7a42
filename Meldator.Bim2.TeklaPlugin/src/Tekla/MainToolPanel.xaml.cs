/*
 * Hosts the shared EntryView inside this panel, set to Tekla as the software and linked to a new
 * TeklaCadLink. Each time the panel's visibility changes, it copies objects_meldator.inp from the
 * Tekla environment folder into the first XS_SYSTEM folder, unless a file of that name is already
 * there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.MainView;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.TeklaPlugin;
using Tekla.Structures.Catalogs;

namespace Meldator.Bim2.Tekla
{
    /// <summary>
    /// Interaction logic for MainToolPanel.xaml
    /// </summary>
    public partial class MainToolPanel : UserControl
    {
        private bool inpcopied = false;
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MainToolPanel"/> class.
        /// </summary>
        public MainToolPanel()
        {
            InitializeComponent();
            var view = new EntryView();
            // The property is static, so each new panel replaces the link held for all code that
            // reads it.
            TeklaCadLink = new TeklaCadLink();
            //Setting private property of control
            _mainContentControl.Content = view;
            view.SetSoftware(SoftwareType.Tekla);
            view.SetCadLink(TeklaCadLink);
            view.SetIsLoaded(true);
            this.IsVisibleChanged += MainToolPanel_IsVisibleChanged;
        }

        private void MainToolPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The flag is reset just before it is tested, so the copy is tried on every visibility
            // change, both when showing and when hiding.
            inpcopied = false;
            if (!inpcopied)
            {
                WriteInpFile();
            }
        }

        /// <summary>
        /// Writes the inp file.
        /// </summary>
        private void WriteInpFile()
        {
            List<string> pathsList;

            // When the XS_SYSTEM option yields no paths, nothing is copied; otherwise only the
            // first path is used as the destination.
            if (global::Tekla.Structures.TeklaStructuresSettings.GetAdvancedOptionPaths("XS_SYSTEM", out pathsList))
            {
                //Getting TS runtime
                string runtime = global::Tekla.Structures.TeklaStructuresInfo.GetFullTSRegistryKeyText() + "\\setup";
                // Reads EnvDir under HKEY_LOCAL_MACHINE at the Tekla registry key plus "\setup";
                // if the value is missing, the copy is skipped.
                object environmentDir = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\" + runtime, "EnvDir", null);

                if (environmentDir != null)
                {
                    // Takes the last segment of the registry key, for example "A\B\C" gives "C",
                    // which is used as a folder name under EnvDir.
                    string shortRuntime = global::Tekla.Structures.TeklaStructuresInfo.GetFullTSRegistryKeyText().Split('\\').Last();
                    string targetFolder = global::Tekla.Structures.TeklaStructuresInfo.GetCommonAppDataFolder();
                    string destFile = Path.Combine(pathsList.First(), "objects_meldator.inp");
                    try
                    {
                        if (!File.Exists(destFile))
                        {
                            // EnvDir is joined directly to that segment, with no separator added.
                            // Copy failures are swallowed.
                            File.Copy(String.Format("{0}{1}\\Environments\\common\\inp\\objects_meldator.inp", environmentDir, shortRuntime), Path.Combine(pathsList.First(), "objects_meldator.inp"));
                        }
                    }
                    catch { }
                }
            }
            // Set even when nothing was copied.
            inpcopied = true;
        }

        /// <summary>
        /// Occurs when [on load product].
        /// </summary>
        public event EventHandler<string> OnLoadProduct;

        public static Meldator.Bim2.TeklaPlugin.TeklaCadLink TeklaCadLink { get; set; }

        #endregion Constructor
    }
}
