/*
 * Holds one chart cell's catalogue entry: name, edition and update numbers, issue dates, a
 * bounding box and encryption data. The string constructor parses a comma-separated product line,
 * and EncodeEN writes a line back in the same field order, reading the box through ProductBounds.
 * The corner properties and the four coordinate properties are two views of the same values, so
 * setting TopLeft or BottomRight writes WLong, NLat, ELong and SLat.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.ENC {
  public class Product {
    // this is really required because the bounds property is used elswhere, where is the original GBounds object is to be used, otherwise the attributes TopLeft etc are read only, and cannot be filled with data, this is a HACK to get the class working,
    GBounds bounds;

    /// <summary>
    /// The default constructor creates empty lists so that EncodeEN can join them.
    /// </summary>
    public Product() {
      this.CellName = "";
      this.DataCoverage = new List<GPoint>();
      this.BaseCellLocation = "";
      this.CancelledCellReplacements = new List<string>();
    }

    public Product(string productEntry) {
      var line = string.Empty; // 080, 18/10/00, 12/12/05, 5, 100000, 50.878060, -1.058268, , , 50.642368, -0.805232, ,,,, , , , ,,,,, , , , ,,,,,,,,,,, , 3, 2,
      string wlong, elong, nlat, slat;
      double ldWLong, ldELong, ldNLat, ldSLat;
      DateTime ldDate;
      int liVal;
      var productSplit = productEntry.Split(",".ToCharArray());
      if (productSplit.Count() > 3) {
        this.CellName = productSplit[0];
        if (DateTime.TryParseExact(productSplit[1], "yyyyMMdd", null, DateTimeStyles.None, out ldDate)) {
          this.BaseCellIssueDate = ldDate;
        }
        if (int.TryParse(productSplit[2], out liVal)) {
          this.BaseCellEdition = liVal;
        }
        if (DateTime.TryParseExact(productSplit[3], "yyyyMMdd", null, DateTimeStyles.None, out ldDate)) {
          this.LatestUpdateIssueDate = ldDate;
        }
        if (int.TryParse(productSplit[4], out liVal)) {
          this.LatestUpdateNumber = liVal;
        }

        // Each coordinate is formatted to four decimals and parsed back, which rounds it:
        // 50.878060 becomes 50.8781.
        nlat = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", Convert.ToDouble(productSplit[6], CultureInfo.InvariantCulture));
        wlong = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", Convert.ToDouble(productSplit[7], CultureInfo.InvariantCulture));
        slat = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", Convert.ToDouble(productSplit[8], CultureInfo.InvariantCulture));
        elong = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", Convert.ToDouble(productSplit[9], CultureInfo.InvariantCulture));

        double.TryParse(wlong, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out ldWLong);
        double.TryParse(slat, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out ldSLat);
        double.TryParse(elong, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out ldELong);

        // Field 6, held in the local nlat, ends up in SLat, and field 8 ends up in NLat. This
        // matches EncodeEN, which writes bottom, left, top and right at positions 6 to 9. A value
        // beyond plus or minus 90 for latitude or 180 for longitude leaves its property at zero.
        if (double.TryParse(nlat, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out ldNLat)) {
          // OK
          if (Math.Abs(ldSLat) <= 90) this.NLat = ldSLat;
          if (Math.Abs(ldNLat) <= 90) this.SLat = ldNLat;
          if (Math.Abs(ldELong) <= 180) this.ELong = ldELong;
          if (Math.Abs(ldWLong) <= 180) this.WLong = ldWLong;
        }
      }

      // ...since encryption lists have different formats
      if (productSplit.Count() > 25) {
        // Indices 30 to 35 are read only when the line has more than 25 fields; otherwise
        // CancelledCellReplacements stays null. This constructor does not set DataCoverage in
        // either case.
        if (int.TryParse(productSplit[30], out liVal)) {
          // Only the value 1 gives true, and other numbers give false; a non-number leaves the
          // flag unchanged.
          this.IsCompressed = (liVal == 1);
        }
        if (int.TryParse(productSplit[31], out liVal)) {
          this.IsEncrypted = (liVal == 1);
        }
        if (int.TryParse(productSplit[32], out liVal)) { //32
          this.BaseCellUpdateNumber = liVal;
        }
        if (int.TryParse(productSplit[33], out liVal)) {
          this.PreviousEditionLatestUpdateNuber = liVal;
        }
        this.BaseCellLocation = productSplit[34];
        this.CancelledCellReplacementsAsString = productSplit[35];
        // An empty field still yields a list holding one empty string.
        var splitStr = CancelledCellReplacementsAsString.Split(";".ToCharArray());
        CancelledCellReplacements = splitStr.ToList();
      }
    }

    public string CellName { get; set; }

    public string ShortCellName {
      get {
        // Throws when CellName has fewer than eight characters.
        return this.CellName.Substring(0, 8);
      }
    }

    public DateTime BaseCellIssueDate { get; set; }

    public int BaseCellEdition { get; set; }

    public int BaseCellUpdateNumber { get; set; }

    public DateTime LatestUpdateIssueDate { get; set; }

    public int LatestUpdateNumber { get; set; }

    public int PreviousEditionLatestUpdateNuber { get; set; }

    public int FileSizeKb { get; set; }

    public GBounds ProductBounds {
      get {
        // Each read refills top, left, bottom and right from the current corners, so the values
        // returned always reflect the coordinates, whatever was assigned through the setter.
        bounds.top = this.TopLeft.y;
        bounds.left = this.TopLeft.x;
        bounds.bottom = this.BottomRight.y;
        bounds.right = this.BottomRight.x;

        return bounds;
      }
      set {
        bounds = value;
      }
    }

    public List<GPoint> DataCoverage { get; private set; }

    public bool IsCompressed { get; set; }

    public bool IsEncrypted { get; set; }

    public string BaseCellLocation { get; set; }

    public List<string> CancelledCellReplacements { get; private set; }

    public string CancelledCellReplacementsAsString { get; private set; }


    /// <summary>
    /// Dates are written as yyyyMMdd and coordinates with ten decimals, using the invariant
    /// culture. Twenty empty fields follow, so compression, encryption, the two update numbers,
    /// location and the semicolon-joined replacements land at indices 30 to 35, where the
    /// constructor reads them. FileSizeKb, which the constructor ignores, fills field 5.
    /// </summary>
    public string EncodeEN() {
      // sample:80,20031202,12,20031202,12,8284,37.171280818086255,-3.1832162948869456,38.33353213290569,-5.521710293641526,,,,,,,,,,,,,,,,,,,,,0,0,971,1,,,,terms_of_use;

      return string.Format(CultureInfo.InvariantCulture, "{0},{1:yyyyMMdd},{2},{3:yyyyMMdd},{4},{5},{6:f10},{7:f10},{8:f10},{9:f10},,,,,,,,,,,,,,,,,,,,,{10},{11},{12},{13},{14},{15}",
        this.CellName,
        this.BaseCellIssueDate,
        this.BaseCellEdition,
        this.LatestUpdateIssueDate,
        this.LatestUpdateNumber,
        this.FileSizeKb,
        this.ProductBounds.bottom, this.ProductBounds.left, this.ProductBounds.top, this.ProductBounds.right,
        this.IsCompressed ? 1 : 0,
        this.IsEncrypted ? 1 : 0,
        this.BaseCellUpdateNumber,
        this.PreviousEditionLatestUpdateNuber,
        this.BaseCellLocation,
        string.Join(";", this.CancelledCellReplacements)
        );
    }

    public double WLong { get; set; }

    public double ELong { get; set; }

    public double NLat { get; set; }

    public double SLat { get; set; }


    /// <summary>
    /// x is longitude and y is latitude: TopLeft is (WLong, NLat) and BottomRight is (ELong, SLat).
    /// </summary>
    public GPoint TopLeft {
      get {
        return new GPoint(this.WLong, this.NLat);
      }
      set {
        this.WLong = value.x;
        this.NLat = value.y;
      }
    }

    public GPoint BottomRight {
      get {
        return new GPoint(this.ELong, this.SLat);
      }
      set {
        this.ELong = value.x;
        this.SLat = value.y;
      }
    }
  }
}
