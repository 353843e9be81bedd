/*
 * Code-behind for a panel showing import history that is bound through its DataContext. The view
 * button picks the history entry with the latest issue date and looks for a matching PDF import
 * report in the report builder's reports folder. The file name pattern depends on the entry's file
 * reference and on the application theme. If a report is found, the builder launches it. The
 * delete button does no deletion itself; it only invokes whatever callback the host assigns to
 * Delete.
 */
using Drasavo.Data.ENC.SQLDB;
using Quamero.SkiaUI.Reporting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace Drasavo.UI.Components.PropertiesPanel
{
    public partial class ImportHistoryPanel : UserControl
    {
        public ImportHistoryPanel()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Callback set by the hosting code; while it is null, the delete button does nothing.
        /// </summary>
        public Action Delete { get; set; }

        private void uiViewButton_Click( object sender, RoutedEventArgs e )
        {
            // DataContext must be null or an IList<IImportHistory>, because a direct cast throws
            // on any other type; a null DataContext makes the handler do nothing.
            var history = (IList<IImportHistory>)DataContext;
            if ( history != null )
            {
                // Only the entry with the newest IssueDate is used, and an empty list yields null
                // and stops here.
                var item = history.OrderByDescending( i => i.IssueDate ).FirstOrDefault();
                if ( item != null )
                {
                    var reportFileName = string.Empty;
                    // The builder is created only to supply ReportsFolder under the configured
                    // root data folder and to launch the chosen file.
                    var reportBuilder = new DataImportReportBuilder( Utils.AppConfig.Current.RootDataFolder );
                    if ( item != null )
                    {
                        // These Contains checks are case-sensitive and run in order, so a
                        // reference holding both "BASE" and "UPDATE" takes this branch.
                        if ( item.FileReference.Contains( "BASE" ) )
                        {
                            if ( Directory.Exists( reportBuilder.ReportsFolder ) )
                            {
                                // A string argument ignores the "0" format, so product "P" with
                                // reference "R" gives the search pattern "DataImport P R
                                // *_Day.pdf".
                                var reportFileNameNight = string.Format( "DataImport {0} {1:0} *_Day.pdf", item.ProductType.Name, item.FileReference );
                                if ( Utils.AppConfig.Current.ApplicationTheme == "Night" )
                                    reportFileNameNight = string.Format( "DataImport {0} {1:0} *_Night.pdf", item.ProductType.Name, item.FileReference );
                                // If several files match, the last one GetFiles returns is taken;
                                // no match gives null.
                                reportFileName = Directory.GetFiles( reportBuilder.ReportsFolder, reportFileNameNight ).ToList().LastOrDefault();
                            }
                        }
                        else if ( item.FileReference.Contains( "UPDATE" ) )
                        {
                            if ( Directory.Exists( reportBuilder.ReportsFolder ) )
                            {
                                var reportFileNameNight = string.Format( "DataImport {0} {1:0} *_Day.pdf", item.ProductType.Name, item.FileReference );
                                if ( Utils.AppConfig.Current.ApplicationTheme == "Night" )
                                    reportFileNameNight = string.Format( "DataImport {0} {1:0} *_Night.pdf", item.ProductType.Name, item.FileReference );
                                reportFileName = Directory.GetFiles( reportBuilder.ReportsFolder, reportFileNameNight ).ToList().LastOrDefault();
                            }
                        }
                        else if ( item.FileReference.Contains( "PERMIT.TXT" ) )
                        {
                            if ( Directory.Exists( reportBuilder.ReportsFolder ) )
                            {
                                // The permit pattern has no wildcard and leaves out the file
                                // reference, so it matches one exact file name per product type
                                // and theme.
                                var reportFileNameNight = Utils.AppConfig.Current.ApplicationTheme == "Night" ? "DataImport " + item.ProductType.Name + " Permit_Night.pdf" : "DataImport " + item.ProductType.Name + " Permit_Day.pdf";
                                reportFileName = Directory.GetFiles( reportBuilder.ReportsFolder, reportFileNameNight ).ToList().LastOrDefault();
                            }
                        }
                        else if ( Directory.Exists( reportBuilder.ReportsFolder ) )
                        {
                            // Any other reference uses the same dated pattern as the base and
                            // update cases.
                            var reportFileNameNight = string.Format( "DataImport {0} {1:0} *_Day.pdf", item.ProductType.Name, item.FileReference );
                            if ( Utils.AppConfig.Current.ApplicationTheme == "Night" )
                                reportFileNameNight = string.Format( "DataImport {0} {1:0} *_Night.pdf", item.ProductType.Name, item.FileReference );
                            reportFileName = Directory.GetFiles( reportBuilder.ReportsFolder, reportFileNameNight ).ToList().LastOrDefault();
                        }
                        // Null or empty means no report was found or the folder is missing, so
                        // nothing is launched.
                        if ( !string.IsNullOrEmpty( reportFileName ) )
                        {
                            reportBuilder.LaunchReport( reportFileName );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The panel leaves the actual deletion entirely to the host through Delete.
        /// </summary>
        private void uiDeleteButton_Click( object sender, RoutedEventArgs e )
        {
            if ( Delete != null )
            {
                Delete();
            }
        }
    }
}
