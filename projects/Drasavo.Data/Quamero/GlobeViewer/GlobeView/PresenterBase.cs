/*
 * The shared base for presenters. It holds a replaceable visibility check that can be routed
 * through another presenter, plus pen and brush settings and flags saying whether each is simple.
 * The check starts as AlwaysVisible and can never be set to null.
 */
using System;
using Quamero.Media;

namespace Quamero.GlobeViewer.GlobeView
{
    public class PresenterBase
    {
        private PresenterBase visibilityDelegate = null;
        private PenInfo penInfo = null;

        public PresenterBase(VisibilityQuery visibilityCheck)
        {
        }

        public delegate bool VisibilityQuery();

        private VisibilityQuery visibilityCheck = new VisibilityQuery(AlwaysVisible);

        public VisibilityQuery VisibilityCheck
        {
            get { return visibilityCheck; }
            set
            {
                // Null is rejected, so callers can invoke VisibilityCheck without testing for
                // null.
                if (value == null)
                    throw new ArgumentNullException("VisibilityCheck");

                visibilityCheck = value;
            }
        }

        public void DelegateVisibilityTo(PresenterBase other)
        {
            visibilityDelegate = other;
            // The other presenter's check is read on every call, so later changes to it take
            // effect here; other must be non-null by the time the check runs.
            VisibilityCheck = DelegatedVisibility;
        }


        public RenderingContext CurrentContext { get; set; }

        public virtual bool LineGeometryRequired { get { return true; } }

        public static bool AlwaysVisible()
        {
            return true;
        }

        public static bool NeverVisible()
        {
            return false;
        }

        public IGISView GISView { get; set; }

        private bool DelegatedVisibility()
        {
            return visibilityDelegate.VisibilityCheck();
        }

        public virtual PenInfo PenInfo
        {
            get { return penInfo; }
            set
            {
                penInfo = value;
                // The pen is simple when there is no pen, the pen has no brush, or its brush is a
                // solid colour.
                HasSimplePen = penInfo == null || penInfo.BrushInfo == null || penInfo.BrushInfo.IsSolidColour;
            }
        }

        public virtual BrushInfo BrushInfo { get; set; }

        public virtual bool HasSimpleBrush { get; protected set; }
        public virtual bool HasSimplePen { get; protected set; }

        public bool Highlight { get; set; }

    }
}
