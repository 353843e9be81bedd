/*
 * Decodes an NMEA TTM tracked-target sentence into typed properties: distance, bearing, speed,
 * course, CPA, TCPA, units, name, status and acquisition type. Decoding runs once from the
 * constructor and only for TTM sentences. Numeric fields that fail to parse keep 0, and an
 * exception, such as too few parameters, stops decoding with earlier fields already set.
 */
using NMEA;

using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
   public class TTM : ITTM
   {
      public TTM(NMEAStandardSentence sentence)
      {
         DecodeDTM(sentence);
      }

      public int TargetNumber { get; set; }

      public double TargetDistance { get; set; }

      public double BearingFromOwnShip { get; set; }

      public string BearingUnits { get; set; }

      public double TargetSpeed { get; set; }

      public double TargetCourse { get; set; }

      public string CourseUnits { get; set; }

      public double CPA { get; set; }

      public double TCPA { get; set; }

      public string TargetName { get; set; }

      public string TargetStatus { get; set; }

      public string AcquisitionType { get; set; }

      public string DistanceUnits { get; set; }

      public UnitType UnitType { get; set; }

      private void DecodeDTM(NMEAStandardSentence sentence)
      {
         try
         {
            if (sentence.SentenceID == SentenceIdentifiers.TTM)
            {
               int iVal;
               if (int.TryParse(System.Convert.ToString(sentence.parameters[0]), out iVal))
               {
                  TargetNumber = iVal;
               }

               double dVal;
               // Numbers are formatted and parsed with the invariant culture, so a decimal point
               // reads the same under any system locale; empty fields fail TryParse and leave the
               // property at 0.
               if (double.TryParse(System.Convert.ToString(sentence.parameters[1], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out dVal))
               {
                  TargetDistance = dVal;
               }

               if (double.TryParse(System.Convert.ToString(sentence.parameters[2], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out dVal))
               {
                  BearingFromOwnShip = dVal;
               }

               BearingUnits = System.Convert.ToString(sentence.parameters[3]);

               if (double.TryParse(System.Convert.ToString(sentence.parameters[4], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out dVal))
               {
                  TargetSpeed = dVal;
               }

               if (double.TryParse(System.Convert.ToString(sentence.parameters[5], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out dVal))
               {
                  TargetCourse = dVal;
               }

               CourseUnits = System.Convert.ToString(sentence.parameters[6]);

               if (double.TryParse(System.Convert.ToString(sentence.parameters[7], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out dVal))
               {
                  CPA = dVal;
               }

               if (double.TryParse(System.Convert.ToString(sentence.parameters[8], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out dVal))
               {
                  TCPA = dVal;
               }

               DistanceUnits = System.Convert.ToString(sentence.parameters[9]);
               // Parameter 9 holds the speed and distance units: "N" or a value starting with
               // "Knots" maps to Nautical, anything starting with S in either case to Statute, and
               // everything else, empty included, to Metric.
               if (DistanceUnits.StartsWith("Knots") || DistanceUnits == "N")
                  this.UnitType = UnitType.Nautical;
               else
               if (DistanceUnits.ToUpper().StartsWith("S"))
                  this.UnitType = UnitType.Statute;
               else
                  this.UnitType = UnitType.Metric;

               TargetName = System.Convert.ToString(sentence.parameters[10]);

               // Known status letters become words; any other value, empty included, is kept as
               // received.
               TargetStatus = System.Convert.ToString(sentence.parameters[11]) switch { "L" => "Lost", "Q" => "Query", "T" => "Tracking", var status => status };

               // Acquisition type is read from parameter 14; parameters 12 and 13 are not used.
               this.AcquisitionType = System.Convert.ToString(sentence.parameters[14]);
            }
         }
         catch { }
      }
   }
}
