using Drasavo.Data.Encryption;
using Drasavo.Data.General;
using Drasavo.Data.S57;
using Drasavo.IO;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Drasavo.Data.ENC.OEMProcesses
{
    public class S63Authentication
    {
        private string certificateFileName = String.Empty;

        public S63Authentication(string certificateFileName)
        {
            if (File.Exists(certificateFileName))
            {
                try
                {
                    this.certificateFileName = certificateFileName;
                    SADigitalCertificate = new X509Certificate2(certificateFileName);
                }
                catch (Exception ex)
                {
                    ExceptionHandler eh = new ExceptionHandler(ex);
                }
            }
        }

        public X509Certificate2 SADigitalCertificate { get; private set; }

        public OnFileWrite OnFileWrite { get; private set; }

        /// <summary>
        /// Validates the SA certificate
        /// </summary>
        /// <param name="testDateTime">UTC of when operation will occur</param>
        /// <returns></returns>
        public S63ErrorCode ValidateSADigitalCertificate(DateTime testDateTime)
        {
            S63ErrorCode eReturn = S63ErrorCode.SSE05;

            if ((!File.Exists(certificateFileName) && SADigitalCertificate == null))
            {
                return S63ErrorCode.SSE05;
            }

            if (File.Exists(certificateFileName) && SADigitalCertificate == null)
            {
                return S63ErrorCode.SSE08;
            }

            // check expiry date
            if (testDateTime > SADigitalCertificate.NotAfter)
            {
                return S63ErrorCode.SSE22;
            }

            //check issuer
            if (!SADigitalCertificate.Issuer.Equals("CN=IHO S-63 Scheme Administrator, OU=International Hydrographic Bureau (IHB), O=International Hydrographic Organization (IHO), L=Monaco, S=Unknown, C=MC"))
            {
                eReturn = S63ErrorCode.SSE26;
            }
            else
            {
                eReturn = S63ErrorCode.NoError;
            }

            return eReturn;
        }
        public S63ErrorCode ValidateSADataServerCertificate(string encSignatureFile)
        {
            ENCSignature encSignature = new ENCSignature(encSignatureFile);
            return ValidateSADataServerCertificate(encSignature);
        }

        /// <summary>
        /// Validate the SA certificate using the signature bytes, public key, dsa  & Certificate
        /// </summary>
        /// <param name="encSignature"></param>
        /// <returns></returns>
        public S63ErrorCode ValidateSADataServerCertificate(ENCSignature encSignature)
        {
            S63ErrorCode eReturn = S63ErrorCode.SSE06;

            if (SADigitalCertificate == null)
            {
                return S63ErrorCode.SSE05;
            }

            try
            {
                #region validate SA signature
                // Verify that the bytes making up the modulus of the public key match the public key
                // associated to the CA signature elements.****************************************** 
                byte[] signatureBytes = encSignature.SASignature;
                byte[] publicKeyElementStringbytes = Encoding.ASCII.GetBytes(encSignature.PublicKey);
                byte[] hashedData = Hash(publicKeyElementStringbytes);
                DSA dsa = SADigitalCertificate.GetDSAPublicKey();
                if (dsa.VerifySignature(hashedData, signatureBytes))
                {
                    // Certificate verified! Set message to "Verified Certificate!"
                    eReturn = S63ErrorCode.NoError;
                }
                else
                {
                    eReturn = S63ErrorCode.SSE06;
                }
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex);
            }

            return eReturn;
        }

        /// <summary>
        /// Validate the ENC signature bytes from the Data server
        /// </summary>
        /// <param name="encSignatureFile">The '.000' byte ENC file</param>
        /// <param name="encFileName">The ENC file to validate signature</param>
        /// <returns></returns>
        public S63ErrorCode ValidateENCSignatureAndCRC(string encSignatureFile, string encFileName, string permitString, string expectedCRC, OnFileWrite onFileWrite = null)
        {
            S63ErrorCode eReturn = S63ErrorCode.Unknown;
            this.OnFileWrite = onFileWrite;

            ENCSignature encSignature = new ENCSignature(encSignatureFile);
            eReturn = ValidateSADataServerCertificate(encSignatureFile);
            if (eReturn == S63ErrorCode.SSE24)                          // validation failed, no point continuing
            {
                return eReturn;
            }
            else if (eReturn == S63ErrorCode.SSE05 || eReturn == S63ErrorCode.SSE06)
            {
                return eReturn;
            }
            else
            {
                try
                {
                    byte[] signatureBytes = encSignature.DSSignature;                   // Note that this is the actual *ENC* signature
                    DSAParameters dsaparms = new DSAParameters();
                    dsaparms.G = encSignature.BigGBytes;
                    dsaparms.P = encSignature.BigPBytes;
                    dsaparms.Q = encSignature.BigQBytes;
                    dsaparms.Y = encSignature.BigYBytes;

                    DSA encDSA
                        = DSA.Create();

                    encDSA.ImportParameters(dsaparms);

                    byte[] bytesToHash = File.ReadAllBytes(encFileName);
                    byte[] fileHash = Hash(bytesToHash);

                    if (encDSA.VerifySignature(fileHash, signatureBytes))
                    {
                        // .000 ENC Signature verified! Set message to "Verified"
                        eReturn = S63ErrorCode.NoError;

                        // create object to decode the ENC
                        S63Value s63HWID = new S63Value(S63ProtectionScheme.HWID);
                        ENCPermit currentPermit = new ENCPermit(permitString);  

                        S57File s57File = new S57File(s63HWID, null, null);
                        Stream s57OutputStream = s57File.Decode(bytesToHash, currentPermit);
                        if (s57File.FileLoadStatus != S63ErrorCode.SSE21)           // We can load this ENC
                        {
                            using (s57OutputStream)
                            {
                                eReturn = s57File.DoCRCCheck(s57OutputStream, expectedCRC);
                            }

                            switch (eReturn)
                            {
                                case S63ErrorCode.SSE15:            // valid CRC, but expired permit
                                case S63ErrorCode.SSE20:
                                case S63ErrorCode.NoError:
                                    DoFileWrite(encFileName, bytesToHash);          // write the file
                                    break;
                                default:                            // all other errors
                                    break;
                            }
                        }
                        else
                        {
                            eReturn = s57File.FileLoadStatus;
                            if (s57OutputStream != null)
                            {
                                s57OutputStream.Close();
                                s57OutputStream.Dispose();
                            }

                        }
                    }
                    else
                    {
                        // File Corrupted
                        eReturn = S63ErrorCode.SSE09;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler eh = new ExceptionHandler(ex);
                    eReturn = S63ErrorCode.SSE24;
                }
            }

            return eReturn;
        }

        public S63ErrorCode ValidateEncryptedCRC(string expectedCRC, byte[] fileBytes, string permitString = null)
        {
            S63ErrorCode eReturn;

            if (DoCRCCheck(expectedCRC, fileBytes))
            {
                eReturn = S63ErrorCode.NoError;
            }
            else
            {
                ENCPermit currentPermit = null;
                S63Value s63HWID = new S63Value(S63ProtectionScheme.HWID);
                if (!String.IsNullOrWhiteSpace(permitString))                          // is there a permit string?
                {
                    currentPermit = new ENCPermit(permitString);
                }

                S57File s57File = new S57File(s63HWID, null, null);
                Stream s57OutputStream = s57File.Decode(fileBytes, currentPermit);
                if (s57OutputStream != null)             // is it a file that we can work on
                {
                    using (s57OutputStream)                     // this will stay in scope while the eReturn value is extracted
                    {
                        eReturn = s57File.DoCRCCheck(s57OutputStream, expectedCRC);
                    }
                }
                else
                {
                    eReturn = S63ErrorCode.SSE16;
                }
            }

            return eReturn;
        }

        private bool DoCRCCheck(string expectedCRC, byte[] fileBytes)
        {
            uint actualCRC = 0;
            // parse the expected crc
            // Need to reverse the bytes
            byte[] oCRCByteArray = ByteArrayConverter.StringToByteArray(expectedCRC);
            byte[] oCRCByteArrayReverse = new byte[4];
            oCRCByteArray.Reverse().ToArray().CopyTo(oCRCByteArrayReverse, 0);
            uint newCRC = BitConverter.ToUInt32(oCRCByteArrayReverse, 0);

            // create the CRC check from the object
            Crc32 oCrc = new Crc32();
            byte[] hash = oCrc.ComputeHash(fileBytes);
            actualCRC = oCrc.CrcValue;

            return (newCRC == actualCRC);
        }

        /// <summary>
        /// Validate the CRC against the file bytes, and write the file
        /// if crc is valid
        /// </summary>
        /// <param name="expectedCRC"></param>
        /// <param name="fileName"></param>
        /// <param name="targetFileName"></param>
        /// <param name="permitString"></param>
        /// <param name="onFileWrite"></param>
        /// <returns></returns>
        public S63ErrorCode ValidateCRC(string expectedCRC, string fileName, string targetFileName, string permitString = "", OnFileWrite onFileWrite = null)
        {
            byte[] fileBytes = File.ReadAllBytes(fileName);
            S63ErrorCode status = ValidateEncryptedCRC(expectedCRC, fileBytes, permitString);

            if (status == S63ErrorCode.NoError && onFileWrite != null)
            {
                onFileWrite(targetFileName, fileBytes);
            }

            return status;
        }

        /// <summary>
        /// This method just validates a standard CRC check
        /// does nothing else. Use this if you have an opened file and
        /// you just want to confirm the CRC matches the data.
        /// </summary>
        /// <param name="expectedCRC"></param>
        /// <param name="fileBytes"></param>
        /// <returns></returns>
        public S63ErrorCode ValidateCRC(string expectedCRC, byte[] fileBytes)
        {
            if (DoCRCCheck(expectedCRC, fileBytes))
            {
                return S63ErrorCode.NoError;
            }

            return S63ErrorCode.SSE16;
        }

        private void DoFileWrite(string encFileName, byte[] bytes)
        {
            if (OnFileWrite != null)
            {
                OnFileWrite(encFileName, bytes);
            }
        }

        private byte[] Hash(byte[] temp)
        {
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                return sha1.ComputeHash(temp);
            }
        }

    }

}
