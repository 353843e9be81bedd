/*
 * Builds a LicenceManager from a CM93 root directory. Every file in the licences folder is read as
 * a LicenceSet and added. Then each subfolder of the exchange-sets folder whose area file exists
 * and decodes successfully adds its areas, keyed by the subfolder name. A missing folder is
 * skipped, so a bare root yields an empty manager.
 */
using System.IO;
using Drasavo.Data.Utils;
using Quamero.Data.CM93.Decoders;
using Quamero.Data.CM93.Encryption;

namespace Quamero.SkiaUI.CM93CellProvider
{
  public class CM93Licences
  {
    public static LicenceManager FindLicences(string cm93Root)
    {
      var cm93Feat = new LicenceManager();
      // Read all the Licences.
      var licencesPath = Path.Combine(cm93Root, CM93Paths.LicencesDir);
      if (Directory.Exists(licencesPath))
      {
        foreach (var licPath in Directory.GetFiles(licencesPath))
        {
          // The using block closes each stream after it is parsed.
          using (var fileStream = FileOpener.Read(licPath))
          {
            var lic = LicenceSet.Read(fileStream);
            cm93Feat.AddLicenceSet(lic);
          }
        }
      }

      // Read all the Areas.
      var exchangeSetsPath = Path.Combine(cm93Root, CM93Paths.ExchangeSetsDir);
      if (Directory.Exists(exchangeSetsPath))
      {
        foreach (var cm93SetPath in Directory.GetDirectories(exchangeSetsPath))
        {
          var cm93Set = new Quamero.Data.CM93.Data.ExchangeSet(cm93SetPath);
          if (File.Exists(cm93Set.AreaPath))
          {
            using (var fileStream = FileOpener.Read(cm93Set.AreaPath))
            {
              var areaDecoder = new AreaDecoder();
              // A failed decode is skipped without error, and that set adds no areas.
              if (areaDecoder.Decode(fileStream))
              {
                // Only the last path segment is used as the key, for example "SET1" for
                // ".../DATA_SETS/SET1".
                cm93Feat.AddAreaSet(Path.GetFileName(cm93SetPath), areaDecoder.Areas);
              }
            }
          }
        }
      }

      return cm93Feat;
    }
  }
}
