/*
 * Loads an XML file with a schema for the RTZ namespace registered from a fixed local path,
 * validates the loaded document against that schema and prints each problem to the console. Any
 * exception is passed to the general exception handler and is not rethrown.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

namespace Drasavo.Data.VoyagePlan
{
	public class RTZValidator
	{
		public void Validate(String fileName)
		{
			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.Schemas.Add("http://www.cirm.org/RTZ/1/0", "C:\\VesselData\\RTZ Schema version 1_0.xml");
				settings.ValidationType = ValidationType.Auto;
				XmlReader reader = XmlReader.Create(fileName, settings);

				XmlDocument doc = new XmlDocument();
				doc.Load(reader);

				ValidationEventHandler eventHandler = new ValidationEventHandler(ValidationCallBack);

				doc.Validate(eventHandler);
			}
			catch (Exception ex)
			{
				new Drasavo.Data.General.ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Warnings get a fixed "schema not found" prefix before the message; every other severity
		/// is printed as a validation error.
		/// </summary>
		static void ValidationCallBack(object sender, ValidationEventArgs args)
		{
			if (args.Severity == XmlSeverityType.Warning)
				Console.WriteLine("\tWarning: Matching schema not found.  No validation occurred." +
					args.Message);
			else
				Console.WriteLine("\tValidation error: " + args.Message);
		}

	}
}
