using System;
using System.IO;
using System.Text;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC
{
	/// <summary>
	/// Summary description for DVDInfo.
	/// </summary>
	public class DVDInfo
	{
		private string  csFilePath = "MEDIA.TXT";
		readonly  string  directoryInfo ;
	
		/// <summary>
		/// Create a new instance reading the MEDIA.TXT of a volume
		/// </summary>
		/// <param name="volumePath">ENC File path</param>
		public DVDInfo(string  volumePath)
		{
			this.directoryInfo = volumePath;
			
			if(IsValidDVD)
			{
				try
				{
					csv  = new StringBuilder ();
					
					string [] lines = File.ReadAllLines(FilePath);
						
					// Only the second line is parsed; a file with fewer than two lines throws into
					// the handler and leaves properties null.
					Parse(lines[1]); 
		
				}
				catch(Exception ex)
				{					
					new ExceptionHandler(ex);
				}
			}
		}

		/// <summary>
		/// The Intialisation Files
		/// </summary>
		public  string  FilePath
		{
			get{return Path.Combine(directoryInfo,csFilePath);}
		}
		
		
		/// <summary>
		/// Is this ia valid DVD MEDIA.TXT
		/// </summary>
		public bool IsValidDVD
		{
			get{return File.Exists(FilePath) ;}
		}
		 	
		private StringBuilder  csv ;

		private string  week ;
		private string  year ;
		private string  label  ;


		/// <summary>
		/// The Week as in week from WK48/02
		/// </summary>
		public string  Week
		{
			get{return week;}
		}

		/// <summary>
		/// The year as in year from WK48/02
		/// </summary>
		public string  Year
		{
			get{return year;}
		}

		/// <summary>
		/// The Label as in 'RENC US99 WK9936 1B20020625'
		/// </summary>
		public string  Label
		{
			get{return label;}
		}



		private void Parse(string strLine)
		{
			try
			{
				
				label = strLine.Split(",".ToCharArray())[1];

				// Week and year are fixed offsets into the second comma-separated field; a shorter
				// label leaves them null.
				week = label.Substring(15, 2);
				
				year = label.Substring(18, 2);
				
			
			}
			catch
			{
				
			}

			

		}

	}
}
