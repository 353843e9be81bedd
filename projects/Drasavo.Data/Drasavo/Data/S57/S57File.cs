/*
 * Turns an S-57 cell, given either as plain ISO 8211 data or as an S-63 encrypted and zipped cell,
 * into a seekable in-memory stream at position 0, and records an S63ErrorCode along the way. Plain
 * data is copied into memory. Otherwise, when a hardware id is set, a permit is validated and used
 * to try both cell keys with Blowfish until the output starts with a ZIP signature. The first
 * archive entry is then unpacked. fileLoadStatus and filePermit are instance state overwritten by
 * each decode.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.Encryption;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using Drasavo.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ENCPermit = Drasavo.Data.ENC.ENCPermit;

namespace Drasavo.Data.S57
{
	public class S57File
	{
		private S63ErrorCode fileLoadStatus;
		private ENCPermit filePermit;
		private IENCPermitFinder permitFinder;
		private S63Value HW_ID;

		/// <summary>
		/// Every argument is optional; with HW_ID null the decrypt path is skipped, and data that
		/// is not plain S-57 comes back as the raw stream.
		/// </summary>
		public S57File(S63Value HW_ID = null, IENCPermitFinder permits = null, GetTimeStamp OnGetTime = null)
		{
			this.HW_ID = HW_ID;
			this.permitFinder = permits;
			this.OnGetTime = OnGetTime;
		}

		public S63ErrorCode FileLoadStatus
		{
			get
			{
				return this.fileLoadStatus;
			}
		}

		public ENCPermit ENCPermit
		{
			get
			{
				return this.filePermit;
			}
		}

		/// <summary>
		/// Callback to get UTC timestamps for S-63 expiry check. If null, system UTC time is used.
		/// </summary>
		public GetTimeStamp OnGetTime { get; set; }

		/// <summary>
		/// Opens a IHO S57/S63 encoded file as data stream
		/// </summary>
		public Stream OpenDecode(string cellPath, IS57ENC enc = null)
		{
			Stream streamResult;

			// filePermit is only replaced when enc carries a permit, so otherwise a permit kept
			// from an earlier call on this instance is used below.
			if (enc != null && enc.HasPermit)
			{
				var p = new ENCPermit(enc.Permit.PermitString);
				this.filePermit = p;
			}

			this.fileLoadStatus = S63ErrorCode.Unknown;

			if (!File.Exists(cellPath))
			{
				throw new FileNotFoundException("Cell does not exist", cellPath);
			}

			// Open Raw CELL Stream
			streamResult = FileOpener.Read(cellPath);

			// Check IHO Record
			if (S57Decoder.IsValid(streamResult))
			{
				streamResult = this.LoadCellToMemory(streamResult);
				fileLoadStatus = S63ErrorCode.NoError;
			}
			else
			{
				if (HW_ID != null)
				{
					// Rewind so that decryption starts from the first byte, whatever IsValid
					// consumed.
					streamResult.Position = 0;

					// Do we have a permit passed to the function?
					if (this.ENCPermit != null)
					{
						streamResult = CreateDecrypted(streamResult, this.ENCPermit, out fileLoadStatus);
						// A successful decryption whose permit has ExpiryStatus SSE15 is reported
						// as SSE25 instead of NoError; any other outcome keeps the status from
						// CreateDecrypted.
						if (fileLoadStatus == S63ErrorCode.NoError && this.ENCPermit.ExpiryStatus == S63ErrorCode.SSE15)
						{
							fileLoadStatus = S63ErrorCode.SSE25;
						}
					}
					else if (permitFinder != null)
					{
						// The permit lookup key is the file name without directory or extension,
						// e.g. a path ending in AB123456.000 looks up AB123456.
						string fileName = Path.GetFileNameWithoutExtension(cellPath);
						this.filePermit = permitFinder.FindPermit(fileName);
						// If the finder returns null, the undecrypted file stream is returned with
						// status Unknown.
						if (this.ENCPermit != null)
						{
							streamResult = CreateDecrypted(streamResult, this.ENCPermit, out fileLoadStatus);
							if (fileLoadStatus == S63ErrorCode.NoError && this.ENCPermit.ExpiryStatus == S63ErrorCode.SSE15)
							{
								fileLoadStatus = S63ErrorCode.SSE25;
							}
						}
					}
					else
					{
						// With no permit source at all, the stream is closed and null is returned,
						// leaving the status Unknown.
						streamResult.Close();
						streamResult = null;
					}
				}
			}

			if (streamResult != null)
			{
				streamResult.Position = 0;
			}

			if (enc != null)
			{
				// The ENC receives the final status as its integer value, including Unknown when
				// nothing could be decoded.
				enc.S63Code = (int)fileLoadStatus;
			}
			return streamResult;
		}

		/// <summary>
		/// Decodes an IHO Cell
		/// </summary>
		public Stream Decode(byte[] buffer, ENCPermit permit = null)
		{
			// Unlike OpenDecode, this never sets filePermit, and a buffer that is not plain S-57
			// with HW_ID null is returned unchanged, with fileLoadStatus left from any earlier
			// call.
			Stream streamResult = new MemoryStream(buffer);

			var isRawIHO = S57Decoder.IsValid(streamResult);

			if (isRawIHO)
			{
				fileLoadStatus = S63ErrorCode.NoError;
			}
			else
			{
				if (HW_ID != null)
				{
					streamResult.Position = 0;

					if (permit != null)
					{
						streamResult = CreateDecrypted(streamResult, permit, out fileLoadStatus);
						if (fileLoadStatus == S63ErrorCode.NoError && permit.ExpiryStatus == S63ErrorCode.SSE15)
						{
							fileLoadStatus = S63ErrorCode.SSE25;
						}
					}
					else
					{
						streamResult.Close();
						streamResult = null;
					}
				}
			}

			if (streamResult != null)
			{
				streamResult.Position = 0;
			}

			return streamResult;

		}


		/// <summary>
		/// Checks the expected CRC and returns a IHO/S63 error code.
		/// </summary>
		public S63ErrorCode DoCRCCheck(Stream stream, string expectedCRC)
		{
			uint iExpectedCrc = 0;

			byte[] expected = ByteArrayConverter.StringToByteArray(expectedCRC);
			byte[] tx = new byte[4];
			// The bytes are reversed before BitConverter reads them, so on a little-endian machine
			// the first byte is most significant: bytes A1 B2 C3 D4 give 0xA1B2C3D4. More than
			// four bytes make CopyTo throw.
			expected.Reverse().ToArray().CopyTo(tx, 0);
			iExpectedCrc = BitConverter.ToUInt32(tx, 0);

			Crc32 crc32 = new Crc32();
			crc32.ComputeHash(stream);

			if (crc32.CrcValue != iExpectedCrc)
			{
				return S63ErrorCode.SSE16;
			}

			return S63ErrorCode.NoError;
		}

		public Stream OpenEncode(string path)
		{
			return File.OpenWrite(path);
		}

		/// <summary>
		/// Checks the ZIP header = checks if the data belongs in a ZIP archive. 
		/// </summary>
		private bool TestForZipHeader(byte[] data)
		{
			if (data.Length < 4)
			{
				return false;
			}

			// 0x04034b50 read little-endian is the ZIP local file header signature, bytes 50 4B 03
			// 04.
			return BitConverter.ToUInt32(data, 0) == 0x04034b50;
		}


		private Stream CreateDecrypted(Stream baseStream, ENCPermit encPermit, out S63ErrorCode decryptionResult)
		{
			Stream result = null;

			try
			{
				if (encPermit != null)
				{
					// check the permit is OK
					// otherwise throw an exception.
					
					encPermit.Validate(HW_ID);
					if (this.OnGetTime != null)
					{
						encPermit.ValidateExpiry(this.OnGetTime());
					}
					else
					{
						encPermit.ValidateExpiry(DateTime.UtcNow);
					}
				
					// The permit's cell keys are decrypted with the hardware id; CK1 is tried
					// first, and CK2 only if the CK1 output does not start with a ZIP signature.
					var decPermit = ENCPermit.DecryptFromHWID(encPermit, HW_ID);

					baseStream.Position = 0;
					result = new BlowfishStream(decPermit.CK1.Bytes, baseStream);
					byte[] testBuffer = new byte[8];

					// Check the first Ck
					result.Read(testBuffer, 0, 8);
					if (!this.TestForZipHeader(testBuffer))
					{
						// The base stream must be rewound because the CK1 trial read consumed its
						// first bytes.
						baseStream.Position = 0;
						result = new BlowfishStream(decPermit.CK2.Bytes, baseStream);
						result.Read(testBuffer, 0, 8);
						if (!TestForZipHeader(testBuffer))
						{
							result.Close();
							result = null;
						}
					}

				}
			}
			catch (Exception ex)
			{
				// Any exception from validation, expiry or key decryption ends here; the partial
				// stream is closed and the result becomes SSE21, the same as when neither key
				// yields a ZIP header.
				var ih = new ExceptionHandler(ex);
				if (result != null)
				{
					result.Close();
				}
				result = null;
			}

			if (result == null)
			{
				decryptionResult = S63ErrorCode.SSE21;
				return null;
			}

			decryptionResult = S63ErrorCode.NoError;

			// Only the first entry is used; it is copied into memory before the using block
			// disposes the archive, so the returned stream outlives it. Exceptions from opening
			// the archive propagate to the caller.
			using (ZipArchive zipArchive = new ZipArchive(result))
			{
				return this.LoadCellToMemory(zipArchive.Entries.First().Open());
			}
		}


		/// <summary>
		/// Takes ownership of inputStream: it is copied from its current position to the end,
		/// closed, and the copy is returned rewound to 0.
		/// </summary>
		private Stream LoadCellToMemory(Stream inputStream)
		{
			MemoryStream memoryStream = new MemoryStream();

			inputStream.CopyTo(memoryStream);
			inputStream.Close();

			memoryStream.Position = 0;
			return memoryStream;
		}
	}
}
