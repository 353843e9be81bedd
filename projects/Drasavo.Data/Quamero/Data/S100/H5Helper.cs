using System;
using PureHDF;

namespace Quamero.Data.S100
{
    public class H5Helper
    {
        /// <summary>
        /// Read an attribute as double. It is assumed to be either a 32 bit or 64 bit floating point value.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public static double ReadAttributeAsDouble(IH5Group group, string attributeName)
        {
            // Only the stored element size is checked, so 4 bytes is read as float and 8 bytes as
            // double. Any other size throws. The attribute's type class is not checked.
            var attribute = group.Attribute(attributeName);
            if (attribute.Type.Size == 4)
                return group.Attribute(attributeName).Read<float>();
            else if (attribute.Type.Size == 8)
                return group.Attribute(attributeName).Read<double>();
            else
                throw new Exception($"Unexpected attribute size {attribute.Type.Size} for attribute {attributeName}");
        }

        /// <summary>
        /// Read an attribute as uint. It is assumed to be either a 16 bit or 32 bit unsigned value.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public static uint ReadAttributeAsUint(IH5Group group, string attributeName)
        {
            // A 2-byte attribute is read as ushort and a 4-byte attribute as uint. Both widen to
            // uint, and any other size throws.
            var attribute = group.Attribute(attributeName);
            if (attribute.Type.Size == 2)
                return group.Attribute(attributeName).Read<ushort>();
            else if (attribute.Type.Size == 4)
                return group.Attribute(attributeName).Read<uint>();
            else
                throw new Exception($"Unexpected attribute size {attribute.Type.Size} for attribute {attributeName}");
        }
    }
}
