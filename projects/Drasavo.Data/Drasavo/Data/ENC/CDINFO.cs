using System;
using System.IO;
using System.Text;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC
{
	/// <summary>
	/// Summary description for CDINFO.
	/// </summary>
	public class CDINFO
	{
		private string  csFilePath = "INFO\\CD_INFO.TXT";
		readonly  DirectoryInfo directoryInfo ;
	
		/// <summary>
		/// Create a new instance reading the CD_INFO.TXT of a volume
		/// </summary>
		/// <param name="directoryInfo">ENC Directory Information</param>
		public CDINFO(DirectoryInfo directoryInfo )
		{
			this.directoryInfo  = directoryInfo ;
			
			if(IsValidCD)
			{
				try
				{
					csv  = new StringBuilder ();
					
					// Every line is parsed in turn, so the properties hold the values from the
					// last line only.
					string [] lines = File.ReadAllLines(FilePath); 
					foreach (string line in lines)
					{
						Parse(line); 
					}
			
				}
				catch(Exception ex)
				{					
					// Read failures are passed to the handler and the object is left with null
					// properties.
					new ExceptionHandler(ex);
				}
			}
		}

		/// <summary>
		/// The Intialisation Files
		/// </summary>
		public  string  FilePath
		{
			get{return Path.Combine(directoryInfo.FullName ,csFilePath);}
		}
		
		/// <summary>
		/// Is this ia valid CD CD_INFO.TXT
		/// </summary>
		public bool IsValidCD
		{
			get{return File.Exists(FilePath) ;}
		}
		 	
		private StringBuilder  csv ;


		private string  volumeNumber ;
		private string  volumeCount ;
		private string  label  ;



		/// <summary>
		/// The VolumeNumber as in Volume 8 of 9 would be 8
		/// </summary>
		public string  VolumeNumber
		{
			get{return volumeNumber;}
		}

		
		/// <summary>
		/// The VolumeCount as in Volume 8 of 9 would be 9
		/// </summary>
		public string  VolumeCount
		{
			get{return volumeCount;}
		}

		/// <summary>
		/// The Label as in 'ENC: US11CMSA'
		/// </summary>
		public string  Label
		{
			get{return label;}
		}




		private void Parse(string strLine)
		{
			try
			{
				
				// A line too short for either substring leaves any earlier fields set and the rest
				// unchanged, since the failure is swallowed.
				label = strLine.Split(" ".ToCharArray())[0];

				// Volume number is taken from characters 0-1 and count from 3-4, assuming a
				// fixed-width layout.
				volumeNumber = strLine.Substring(0, 2);
				
				volumeCount = strLine.Substring(3, 2);
				
			
			}
			catch
			{
				
			}

			

		}

	}
}
