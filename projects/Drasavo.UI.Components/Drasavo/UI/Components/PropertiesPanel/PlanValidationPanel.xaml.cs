/*
 * Shows validation results for the current voyage plan: an ENC grid, a publications grid, a tree
 * of hazards grouped by leg, and a validation runner. Bind reads VoyagePlan.CurrentPlan into the
 * grids and the tree, and runs again on each DataContext change, after a clear, and after a
 * successful validation. Validation runs PlanValidator.RunValidation on a BackgroundWorker, and
 * progress is marshalled to the UI through the Dispatcher. The start, clear and completion paths
 * call PlanValidator, and the clear path also calls ENCManager, without null checks, so the host
 * must assign them first, along with the navigation delegates that hazard nodes invoke.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.UI.Utils.LayerProviders;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.VoyagePlan.DB;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Adorners;
using System.Windows.Input;
using Quamero.SkiaUI.S57ENCProvider;
using Drasavo.OEM.DataModel;
using Quamero.Data.IHO.Model;

namespace Drasavo.UI.Components.PropertiesPanel
{
    public partial class PlanValidationPanel : UserControl
    {
        /// <summary>
        /// Read only by the clear handler, which resets route validation through it.
        /// </summary>
        public ENCManager ENCManager;

        /// <summary>
        /// maxScrollViewerHeight caps the scroll area; isEcdisMode hides both the basket column and
        /// the publications button.
        /// </summary>
        public PlanValidationPanel(double maxScrollViewerHeight, bool isEcdisMode = true)
        {
            InitializeComponent();

            this.uiScrollViewer.MaxHeight = maxScrollViewerHeight;

            this.uiEncGrid.ShowBasket = !isEcdisMode;
            uiEncGrid.MouseDoubleClick += UiEncGrid_MouseDoubleClick;

            if (isEcdisMode)
            {
                uiPubsButton.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Passes the first selected ENC to SetView; does nothing when SetView is unassigned or
        /// nothing is selected.
        /// </summary>
        private void UiEncGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           if (SetView != null && uiEncGrid.SelectedEncs.Count() > 0)
            {
                var enc = uiEncGrid.SelectedEncs.FirstOrDefault();
                SetView(enc);
            }
        }

        public QuameroPlanValidator PlanValidator { get; set; }
        public ENCBordersLayerProvider ENCBordersLayerProvider { get; set; }
        public AbstractSQLDBManager SQLiteDBManager { get; set; }
        public Action<GeogPosition> MoveTo { get; set; }
        public Action<IS57ENC> SetView { get; set; }
        public Action<UInt64> HighlightFeature { get; set; }
        public Action<AnnotationPoint> MoveToAndHighlight { get; set; }
        public AbstractSQLDBManager SQLDBManager { get; set; }

        /// <summary>
        /// The ENC grid is refreshed only when ENCBordersLayerProvider is set; the publications
        /// grid and hazard tree are always rebuilt.
        /// </summary>
        public void Bind()
        {
            if (ENCBordersLayerProvider != null)
            {
                if (AppConfig.Current.IsS100ExtensionsEnabled)
                {   //bind productname here to deal with missing datasetdiscovery
                    // The binding is set here so dataset discoveries with a null ProductName show
                    // "Missing" instead of a blank cell.
                    uiEncGrid.uiProdctColumn.Binding = new Binding("ProductName") { Mode = BindingMode.OneWay, TargetNullValue = "Missing" };
                    var dataSets = VoyagePlan.CurrentPlan.DataSetDiscoveries;
                    uiEncGrid.SetSource(dataSets);
                }
                else
                {
                    uiEncGrid.EncsToDisplay = VoyagePlan.CurrentPlan.ProductChecklistENCCells;
                }
                ENCBordersLayerProvider.ShowRouteValidationResults();
            }

            // Publications are the checklist items that are not ENCs.
            uiPubsGrid.ItemsSource = VoyagePlan.CurrentPlan.ProductCheckList.Where(x => !x.IsENC);
            PopulateHazardsTree();
        }

        /// <summary>
        /// Rebuilds the tree from the first non-alternative route, visiting every route point
        /// except the last, since the last point starts no leg; a four-point route yields at most
        /// three leg nodes.
        /// </summary>
        private void PopulateHazardsTree()
        {
            uiHazardsTree.Items.Clear();
            var route = VoyagePlan.CurrentPlan.AllRoutes.Where(r => r.IsAlternative == false).FirstOrDefault();
            if (route != null)
            {
                for (int i = 0; i < route.RoutePoints.Count - 1; i++)
                {
                    RoutePoint rp = route.RoutePoints[i];
                    // A point whose turn is valid gets a node listing its hazards; otherwise it
                    // gets a single warning node with no children.
                    if (rp.IsTurnValid)
                    {
                        // Hazards belong to a leg when their SortingIndex equals the route point's
                        // Number.
                        var annotations = VoyagePlan.CurrentPlan.Annotations.Where(a => a.SortingIndex == rp.Number);

                        var routeItem = new TreeViewItem
                        {
                            Header = string.Format("Leg {0} - {1} {2} ({3} hazards)",
                                rp.Number.ToString(),
                                rp.LatitudeAsString,
                                rp.LongitudeAsString,
                                annotations.Count()
                            )
                        };

                        uiHazardsTree.Items.Add(routeItem);

                        // Descriptions longer than this many characters are wrapped before
                        // display.
                        int AnnotationTextWidth = 70;
                        foreach (var ap in annotations)
                        {
                            var annotationItem = new TreeViewItem { Header = $"{ap.DisplayText}" };
                            //Test for piracy and add description 1st word
                            if (ap.DisplayText != null && ap.DisplayText.StartsWith("Piracy") && ap.Description != null)
                            {
                                // For piracy hazards, the text before the first colon of the
                                // description is appended to the header, e.g. "Gulf: armed
                                // boarding" adds "Gulf"; a missing colon or a colon at position 0
                                // adds nothing.
                                int firstColon = ap.Description.IndexOf(":");
                                if (firstColon > 0)
                                {
                                    annotationItem.Header = $"{annotationItem.Header?.ToString()} {ap.Description.Substring(0, firstColon)}";
                                }
                            }
                            // Wrapping is skipped for descriptions of 70 characters or fewer and
                            // for ones already containing line breaks; either way the description
                            // becomes the node's single child.
                            if (ap.Description != null && ap.Description.Length > AnnotationTextWidth && ap.Description.IndexOf(Environment.NewLine) == -1) //do not apply if already CRLFd
                                annotationItem.Items.Add(InsertCRLFEveryXCharacters(ap.Description, AnnotationTextWidth));
                            else
                                annotationItem.Items.Add(ap.Description);
                            // The annotation is kept on the node so the selection handler can
                            // recover it.
                            annotationItem.DataContext = ap;
                            annotationItem.Selected += AnnotationNode_Selected;
                            // Expanding a node navigates to it just as selecting it does.
                            annotationItem.Expanded += AnnotationNode_Selected;
                            routeItem.Items.Add(annotationItem);
                        }
                    }
                    else
                    {   //cannot turn at this point
                        var routeItem = new TreeViewItem
                        {
                            Header = $"Leg {rp.Number.ToString()} cannot be validated - check vessel turn radius."
                        };
                        uiHazardsTree.Items.Add(routeItem);
                    }
                }
            }
        }

        /// <summary>
        /// Appends words one at a time, each followed by a space, and adds a line break after the
        /// word that pushes the builder's length past the next multiple of charLength. With
        /// charLength 70, a length of 72 gives 72/70 = 1 &gt; 0, so a break is added and charCount
        /// becomes the new length divided by 70. Lines can therefore exceed charLength, the break's
        /// own characters count toward the total, and the result keeps a trailing space.
        /// </summary>
        string InsertCRLFEveryXCharacters(string inputText, int charLength)
        {
            StringBuilder sb = new StringBuilder();
            string[] words = inputText.Split(' ');
            int charCount = 0;
            foreach (string word in words)
            {
                sb.Append(word + " ");
                if (sb.Length / charLength > charCount)
                {
                    sb.Append(Environment.NewLine);
                    charCount = sb.Length / charLength;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only nodes whose DataContext is an AnnotationPoint trigger navigation; each assigned
        /// callback is invoked in turn with the annotation or its FeatureID.
        /// </summary>
        private void AnnotationNode_Selected(object sender, RoutedEventArgs e)
        {
            var item = e.Source as TreeViewItem;
            var anno = item.DataContext as AnnotationPoint;
            if (anno != null)
            {
                MoveTo?.Invoke(anno);
                HighlightFeature?.Invoke(anno.FeatureID);
                MoveToAndHighlight?.Invoke(anno);
            }
        }

        /// <summary>
        /// Registered as a bubbling routed event, so ancestors in the visual tree can handle it.
        /// </summary>
        public static readonly  RoutedEvent PlanChangedEvent =
            EventManager.RegisterRoutedEvent("PlanChangedEvent", RoutingStrategy.Bubble, typeof (RoutedEventHandler),
                typeof(PlanValidationPanel));

        public event RoutedEventHandler PlanChanged
        {
            add { AddHandler(PlanChangedEvent, value); }
            remove { RemoveHandler(PlanChangedEvent, value); }
        }

        public IPassagePlan CurrentPlan { get; private set; }
        
        /// <summary>
        /// Any DataContext change rebuilds the whole panel from the current plan.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Bind();
        }

        /// <summary>
        /// The four panels act as tabs; each tab button hides all of them and then shows one.
        /// </summary>
        private void HideAllPanels()
        {
            uiChartPanel.Visibility = Visibility.Collapsed;
            uiPubsPanel.Visibility = Visibility.Collapsed;
            uiHazardsPanel.Visibility = Visibility.Collapsed;
            uiValidatePanel.Visibility = Visibility.Collapsed;
        }

        private void uiChartsButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiChartPanel.Visibility = Visibility.Visible;
        }

        private void uiHazardsButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiHazardsPanel.Visibility = Visibility.Visible;
        }

        private void uiValidateButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiValidatePanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Earlier results are cleared before the run starts, and the bar stays indeterminate until
        /// the validator reports a positive percentage.
        /// </summary>
        private void uiStartValidationButton_Click(object sender, RoutedEventArgs e)
        {
            ClearValidation();
            //show progress panel
            uiProgressPanel.Visibility = Visibility.Visible;
            uiProgressPanel.IsIndeterminate = true;
            // The worker is not set up for cancellation, so the cancel button is hidden.
            uiProgressPanel.CancelButton.Visibility = Visibility.Collapsed;
            uiProgressPanel.Text = "Initialising...";
            //wire up background validation
            backgroundWorker = new BackgroundWorker()
            {
                WorkerReportsProgress = true
            };
            // A new worker is created on each click, and its DoWork runs on a thread-pool thread.
            backgroundWorker.DoWork += RunValidation;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.RunWorkerAsync();
        }
     
        /// <summary>
        /// Clears the plan's results, then rebinds the UI, resynchronises the map adorner, clears
        /// route validation in ENCManager and on the borders layer, and notifies the validator.
        /// </summary>
        private void uiClearValidationButton_Click(object sender, RoutedEventArgs e)
        {
            ClearValidation();
            Bind();
            PopulateHazardsTree();
            AnnotationsAdorner.TheAdorner.Annotations = VoyagePlan.CurrentPlan.Annotations;
            ENCManager.ClearRouteValidation();
            ENCBordersLayerProvider?.ShowRouteValidationResults();
            PlanValidator.OnUpdateResults();
        }

        private void ClearValidation()
        {
            VoyagePlan.CurrentPlan.ClearValidation();
            ENCBordersLayerProvider?.ClearSearchResults();
        }


        /// <summary>
        /// Holds the worker for the most recent validation run.
        /// </summary>
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Runs on the UI thread because the worker was started from it. Both branches unsubscribe
        /// the progress handler so the next run, which subscribes again, does not receive duplicate
        /// updates.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On failure, the error message stays in the progress panel and nothing is rebound.
            if (e.Error != null)
            {
                PlanValidator.Progress -= PlanValidator_Progress;
                uiProgressPanel.IsIndeterminate = false;
                uiProgressPanel.Text = "Validation failed: " + e.Error.Message;
                return;
            }
            AnnotationsAdorner.TheAdorner.Annotations = VoyagePlan.CurrentPlan.Annotations;
            //Rebind Product Checklist and refresh ENCMarkers
            if (SQLDBManager != null)
                VoyagePlan.CurrentPlan.UpdateProductChecklist(SQLDBManager,ProductTypeEnum.None); 
            PlanValidator.Progress -= PlanValidator_Progress;
            uiProgressPanel.Text = "Validation completed.";
            uiProgressPanel.IsIndeterminate = false;
            uiProgressPanel.Progress = 100;
            Bind();
            PlanValidator.OnUpdateResults();
        }

        /// <summary>
        /// Runs on the worker thread; an exception thrown by the validator surfaces as e.Error in
        /// the completion handler.
        /// </summary>
        private void RunValidation(object sender, DoWorkEventArgs e)
        {
            // catch progress updates from validator
            PlanValidator.Progress += PlanValidator_Progress;
            PlanValidator.RunValidation();
        }

        /// <summary>
        /// Raised on the worker thread, so UI updates go through Dispatcher.Invoke; the first
        /// positive percentage switches the bar to determinate, and UserState supplies the status
        /// text.
        /// </summary>
        private void PlanValidator_Progress(ProgressChangedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                if (e.ProgressPercentage > 0 && uiProgressPanel.IsIndeterminate)
                    uiProgressPanel.IsIndeterminate = false;
                uiProgressPanel.Progress = e.ProgressPercentage;
                uiProgressPanel.Text = Convert.ToString(e.UserState);
            });
        }

        /// <summary>
        /// Clears search results from the borders layer when the panel leaves the visual tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ENCBordersLayerProvider?.ClearSearchResults();
        }
        
        private void uiPubsButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiPubsPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The button's CommandParameter is the row's checklist item; its ShortName becomes the
        /// order's ProductID and its ProductID becomes ENCId, with a quantity of 12, and the order
        /// is saved at once.
        /// </summary>
        private void uiAddToBasket_Click(object sender, RoutedEventArgs e)
        {
            var clickedProduct = (ProductCheckListItem)((Button)sender).CommandParameter;
            var orderItem = new OrderItem
            {
                ProductType = clickedProduct.ProductType.ToString(),
                ProductID = clickedProduct.ShortName,
                ProductDescription = clickedProduct.Description,
                ENCId= clickedProduct.ProductID, 
                ProductQuantity = 12
            };
            AppConfig.Current.Order.Add(orderItem);
            AppConfig.Current.SaveOrder();
        }
        /// <summary>
        /// Takes a snapshot of the non-ENC items, adds them without setting a quantity, and saves
        /// the order once after the loop.
        /// </summary>
        private void uiAddAllToBasket_Click(object sender, RoutedEventArgs e)
        {
            foreach (var clickedProduct in VoyagePlan.CurrentPlan.ProductCheckList.Where(x => !x.IsENC).ToList())
            {
                var orderItem = new OrderItem
                {
                    ProductType = clickedProduct.ProductType.ToString(),
                    ProductID = clickedProduct.ShortName,
                    ProductDescription = clickedProduct.Description,
                    ENCId = clickedProduct.ProductID
                };
                AppConfig.Current.Order.Add(orderItem);
            }
            AppConfig.Current.SaveOrder();
        }
    }
}
