/*
 * Holds one port's identity, label position and day and night icons, plus descriptive text fields
 * that are filled in after construction. Equality and hashing use only Name, so two instances with
 * the same name count as duplicates in Distinct, dictionaries and hash sets, even when their Id or
 * coordinates differ.
 */
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using SkiaSharp;

namespace Drasavo.UI.Utils.LayerProviders
{
    public class PortInfo
    {
        public PortInfo(int id, string name, TextPoint textPoint, SKBitmap dayImage,SKBitmap nightImage)
        {
            Id = id;
            Name = name;
            TextPoint = textPoint;
            DayImage = dayImage;
            NightImage = nightImage;
        }

        public int PortSize
        {
            get;
            set;
        }

        public int Id
        {
            get;
            set;
        }

        public string Cargoes
        {
            get;
            set;
        }

        public string DryDock
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string LatLong
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public TextPoint TextPoint
        {
            get;
            set;
        }

        public SKBitmap DayImage
        {
            get;
            set;
        }
        public SKBitmap NightImage
        {
            get;
            set;
        }

        #region Object override


        /// <summary>
        /// Returns false for null or for an object that is not a PortInfo; otherwise compares names
        /// with case-sensitive string.Equals, which throws if this instance's Name is null.
        /// </summary>
        public override bool Equals(object obj)
        {
            PortInfo p;
            p = obj as PortInfo;
            if (p == null)
            {
                return false;
            }
            else
                return Name.Equals(p.Name);
        }

        /// <summary>
        /// Hashes Name alone so it stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        #endregion
    }
}
