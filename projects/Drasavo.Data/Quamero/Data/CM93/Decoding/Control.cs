/*
 * Names the single bits of the control bytes that come before CM93 edge, node, feature,
 * feature-pointer, update, spatial-attribute and 3D-point records. Each member is one power of
 * two, so a control byte is tested by masking it with a member.
 */
namespace Quamero.Data.CM93.Decoding
{
    using System;

    internal class Control
    {
        /// <summary>
        /// Unlike the other enums, Edge has no [Flags] attribute. ToString on a combined value
        /// therefore prints a number rather than member names, but masking works the same way.
        /// </summary>
        internal enum Edge : byte
        {
            Reserved0 = 1,
            PointersReversed = 1 << 1,
            EmptyRecord = 1 << 2,
            HasVertices = 1 << 3,
            MoreThan255Vertices = 1 << 4,
            HasHORDAT = 1 << 5,
            HasPOSACC = 1 << 6,
            HasQUAPOS = 1 << 7
        }

        [Flags]
        internal enum EdgeUpdate : byte
        {
            EndNode = 1 << 0,
            IsolatedNode = 1 << 1,
            Reserved2 = 1 << 2,
            Reserved3 = 1 << 3,
            Reserved4 = 1 << 4,
            Reserved5 = 1 << 5,
            Reserved6 = 1 << 6,
            Reserved7 = 1 << 7
        }

        [Flags]
        internal enum Feature : byte
        {
            Group1 = 1 << 0,
            Geometry1 = 1 << 1,
            Geometry2 = 1 << 2,
            Geometry3 = 1 << 3,
            EmptyRecord = 1 << 4,
            NominatedMaster = 1 << 5,
            IntraDataSetRelationship = 1 << 6,
            CrossDataSetRelationship = 1 << 7
        }

        /// <summary>
        /// These bits describe how one edge pointer takes part in a feature's boundary.
        /// </summary>
        [Flags]
        internal enum FeaturePtr : byte
        {
            IsReversed = 1 << 0,
            /// <summary>
            /// This edge forms part of an inner ring i.e. defines a hole in an area feature object
            /// </summary>
            IsInteriorBoundary = 1 << 1,
            /// <summary>
            /// This edge is the truncation of a boundary
            /// </summary>
            IsTruncatedBoundary = 1 << 2,
            IsNotMasked = 1 << 3,
            /// <summary>
            /// First edge of a hole (if any)
            /// </summary>
            BeginningOfHole = 1 << 4,
            IsArcCurvePointer = 1 << 5,
            Reserved6 = 1 << 6,
            Reserved7 = 1 << 7,
        }

        [Flags]
        internal enum FeatureUpdate : byte
        {
            Group1 = 1 << 0,
            Geometry1 = 1 << 1,
            Geometry2 = 1 << 2,
            Geometry3 = 1 << 3,
            IsConnected = 1 << 4,
            /// <summary>
            /// Nominated master for conflict
            /// </summary>
            NominatedMaster = 1 << 5,
            IntraDataSetRelationship = 1 << 6,
            CrossDataSetRelationship = 1 << 7,
        }

        /// <summary>
        /// The top three bits mean the same here as in SpatialAttribute and ThreeD, so those bits
        /// can be tested after casting between the enums.
        /// </summary>
        [Flags]
        internal enum Node : byte
        {
            DCSUCoordinates = 1,
            Reserved1 = 2,
            IsEmpty = 4,
            Reserved3 = 8,
            IsConnected = 16,
            HasHORDAT = 32,
            HasPOSACC = 64,
            HasQUAPOS = 128
        }

        /// <summary>
        /// Holds only the three position-quality bits that Node, Edge and ThreeD also carry at 32,
        /// 64 and 128.
        /// </summary>
        [Flags]
        internal enum SpatialAttribute : byte
        {
            HasHORDAT = 32,
            HasPOSACC = 64,
            HasQUAPOS = 128
        }

        [Flags]
        internal enum ThreeD : byte
        {
            DCSUCoordinates = 1,
            /// <summary>
            /// These two bits are separate members; any value they hold together has to be built by
            /// masking both.
            /// </summary>
            DepthBit1 = 2,
            DepthBit2 = 4,
            Reserved3 = 8,
            EmptyRecord = 16,
            HasHORDAT = 32,
            HasPOSACC = 64,
            HasQUAPOS = 128
        }
    }
}
