/*
 * Defines product type descriptors: a general one whose id and name are given at construction, and
 * three fixed ones for AVCS (0), PRIMAR (1) and NOAA (2). The fixed ones take their names from
 * ProductTypeEnum, and ReferenceDate is their only settable member.
 */
using System;

namespace Drasavo.Data.ENC.SQLDB
{
    public class ProductType:IENCProduct
    {
        long id;
        string name;

        public ProductType(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public long ID => id;

        public string Name => name;

        /// <summary>
        /// When left at the default DateTime, ENC.OnBoardStatus falls back to the ENC's own
        /// reference date.
        /// </summary>
        public DateTime ReferenceDate { get; set; }
    }

    public class AvcsProductType : IENCProduct
    {
        public long ID => 0;

        public string Name => ProductTypeEnum.AVCS.ToString();

        public DateTime ReferenceDate { get; set; }
    }

    public class PrimarProductType : IENCProduct
    {
        public long ID => 1;

        public string Name => ProductTypeEnum.PRIMAR.ToString();

        public DateTime ReferenceDate { get; set; }
    }

    public class NoaaProductType : IENCProduct
    {
        public long ID => 2;

        public string Name => ProductTypeEnum.NOAA.ToString();

        public DateTime ReferenceDate { get; set; }
    }
}
