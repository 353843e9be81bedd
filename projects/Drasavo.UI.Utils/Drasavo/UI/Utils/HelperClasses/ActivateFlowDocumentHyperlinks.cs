/*
 * Makes hyperlinks in a FlowDocument pass their target path to a host-supplied ShowFile callback
 * instead of navigating. SubscribeToAllHyperlinks walks the document's logical tree with
 * GetVisuals and attaches one shared handler to every Hyperlink it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Drasavo.UI.Utils.HelperClasses
{
    public class ActivateFlowDocumentHyperlinks
    {
        /// <summary>
        /// When this is null, clicks are still marked handled, so the links do nothing.
        /// </summary>
        public static Action<string> ShowFile;
        /// <summary>
        /// Adds click handler for all hyperlinks in flow document
        /// </summary>
        /// <param name="flowDocument"></param>
        public static void SubscribeToAllHyperlinks( FlowDocument flowDocument  )
        {
            foreach ( Hyperlink link in GetVisuals( flowDocument ).OfType< Hyperlink >() )
            {
                // Each call adds another subscription, so calling twice on the same document runs
                // the handler twice per click.
                link.RequestNavigate += link_RequestNavigate;
            }
        }

        public static IEnumerable< DependencyObject > GetVisuals( DependencyObject root )
        {                                                         
            // Walks the logical tree depth-first, yielding each parent before its children;
            // children that are not DependencyObjects, such as plain strings, are skipped.
            foreach ( var child in LogicalTreeHelper.GetChildren( root ).OfType< DependencyObject >() )
            {
                yield return child;

                foreach ( var descendants in GetVisuals( child ) )
                    yield return descendants;
            }
        }
        /// <summary>
        /// Handles click event for Hyperlinks
        /// </summary>
        private static void link_RequestNavigate( object sender, RequestNavigateEventArgs e )
        {         
            if(ShowFile !=null)
            {         
                ShowFile( e.Uri.AbsolutePath );
            }
            e.Handled = true;
        }
    }
}
