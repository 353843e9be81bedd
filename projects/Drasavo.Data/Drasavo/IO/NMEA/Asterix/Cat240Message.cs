/*
 * Holds one decoded CAT240 radar video message and turns its video blocks into range cells. The
 * decoder fills the header properties, then calls ReadSampleAmplitude once per video block. Each
 * sample becomes a Cell queued in CellQueue and, if positive, updates the running total, minimum
 * and amplitude list behind the amplitude statistics. The Distance properties convert cell time to
 * range as duration times cells times the speed of light, halved for the round trip.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.IO.NMEA.Asterix
{
    public class Cat240Message:AsterixMessage
    {
        public int MessageType { get; set; }
        public int SystemAreaCode { get; set; }
        public int SystemIdentificationCode { get; set; }
        public int MsgIndex { get; set; }
        public string Summary { get; set; }
        public ConcurrentQueue<Cell> CellQueue { get; set; } = new ConcurrentQueue<Cell>();
        public double Start_Az { get; set; }
        public double End_Az { get; set; }
        public long Start_Rg { get; set; }
        public double Cell_Du { get; set; }
        public bool CompressionApplied { get; set; }
        public int Resolution { get; set; }
        public int NB_ValidBlocks { get; set; }
        public long NB_Cells { get; set; }
        public double TotalAmplitude { get; set; }
        public double MinAmplitude { get; set; }
        /// <summary>
        /// Divides by the header cell count NB_Cells, not by the number of positive samples added.
        /// For example, a total of 300 with NB_Cells 100 gives 3, and the result is 0 when NB_Cells
        /// is 0.
        /// </summary>
        public double AverageAmplitude
        {

            get
            {
                if (NB_Cells > 0)
                {
                    return TotalAmplitude / NB_Cells;
                }
                return 0;
            }

        }

        /// <summary>
        /// Returns the smallest positive sample amplitude divided by NB_Cells, or 0 when NB_Cells
        /// is 0.
        /// </summary>
        public double AverageAmplitudeCellVaraince
        {

            get
            {
                if (NB_Cells > 0)
                {
                    return MinAmplitude / NB_Cells;
                }
                return 0;
            }

        }
        public long AmplitudeCount { get; set; }

        double meanAmplitude = 0;
        List<double> AmplitudeList = new List<double>();
        /// <summary>
        /// Returns the middle element of the sorted positive amplitudes, the upper middle for an
        /// even count. The value is cached once it is non-zero, so samples added after the first
        /// read change it only while it is still 0. Sorting reorders AmplitudeList in place.
        /// </summary>
        public double MeanAmplitude
        {
            get
            {
                if (meanAmplitude == 0 && AmplitudeList.Count > 0)
                {
                    int index = AmplitudeList.Count / 2;
                    AmplitudeList.Sort();
                    meanAmplitude = AmplitudeList[index];
                }
                return meanAmplitude;
            }
        }
        public override String ToString()
        {

            return String.Format("Type = {0}  Index ={1} Start Az = {2} End Az ={3}   Start RG ={4} Cell Du = {5}   Valid Blocks = {6} Valid Cells= {7} dist ={8}"
                                       , MessageType, MsgIndex, Start_Az, End_Az, Start_Rg, Cell_Du, NB_ValidBlocks, NB_Cells, Distance);
        }

        //c is the speed of light
        public static double c = 299792458;
        /// <summary>
        /// Range to the end of the message's cells: with Cell_Du 50e-9 s, Start_Rg 0 and NB_Cells
        /// 100 this is 50e-9 × 100 × 299792458 / 2 ≈ 749.5 m.
        /// </summary>
        public double Distance { get { return (Cell_Du * (Start_Rg + NB_Cells) * c) / (2); } }

        /// <summary>
        /// Resolution picks the sample width: 3 is two 4-bit samples per byte with the high nibble
        /// first, 4 is one byte, 5 is two bytes and 6 is four bytes; other values add no cells.
        /// Numbering starts at repeatIndex times the cells per block and is pre-incremented, so
        /// cells are 1-based: a 64-byte block at resolution 4 with repeatIndex 2 yields cells 129
        /// to 192.
        /// </summary>
        public void ReadSampleAmplitude(int repeatIndex, byte[] videoBlockData)
        {
            int cellNumberBase;
            long amplitude = 0;
            switch (Resolution)
            {
                case 3:
                    cellNumberBase = repeatIndex * (videoBlockData.Count() * 2);
                    foreach (byte b in videoBlockData)
                    {
                        byte amp = 0;
                        amp = (byte)((b & 0xF0) >> 4);
                        byte amp2 = (byte)(b & 0x0F);

                        amplitude = System.Convert.ToInt64(amp);
                        cellNumberBase++;
                        Cell newCell = new Cell(Start_Az, End_Az, Start_Rg, cellNumberBase, Cell_Du, amplitude);
                        AddCell(newCell);
                        IncrementTotalAmplitude(amplitude);

                        cellNumberBase++;
                        amplitude = System.Convert.ToInt64(amp2);
                        newCell = new Cell(Start_Az, End_Az, Start_Rg, cellNumberBase, Cell_Du, amplitude);
                        AddCell(newCell);

                        IncrementTotalAmplitude(amplitude);
                    }
                    break;
                case 4:
                    cellNumberBase = repeatIndex * (videoBlockData.Count());
                    foreach (byte b in videoBlockData)
                    {
                        cellNumberBase++;
                        amplitude = System.Convert.ToInt64(b);
                        Cell newCell = new Cell(Start_Az, End_Az, Start_Rg, cellNumberBase, Cell_Du, amplitude);
                        AddCell(newCell);
                        IncrementTotalAmplitude(amplitude);
                    }
                    break;
                case 5:
                    // Evaluates as (repeatIndex × byte count) / 2, the number of cells in earlier
                    // blocks. The loop reads byte pairs, so the block length must be even.
                    cellNumberBase = repeatIndex * (videoBlockData.Count()) / 2;
                    for (int index = 0; index < videoBlockData.Count(); index = index + 2)
                    {
                        byte[] ampArray = new byte[] { videoBlockData[index], videoBlockData[index + 1] };
                        cellNumberBase++;
                        amplitude = System.Convert.ToInt64(ByteUtilities.ByteToInt16(ampArray));
                        Cell newCell = new Cell(Start_Az, End_Az, Start_Rg, cellNumberBase, Cell_Du, amplitude);
                        AddCell(newCell);
                        IncrementTotalAmplitude(amplitude);

                    }
                    break;
                case 6:
                    cellNumberBase = repeatIndex * (videoBlockData.Count()) / 4;
                    for (int index = 0; index < videoBlockData.Count(); index = index + 4)
                    {
                        byte[] ampArray = new byte[] { videoBlockData[index], videoBlockData[index + 1], videoBlockData[index + 2], videoBlockData[index + 3] };
                        cellNumberBase++;
                        amplitude = System.Convert.ToInt64(ByteUtilities.ByteToInt32(ampArray));
                        Cell newCell = new Cell(Start_Az, End_Az, Start_Rg, cellNumberBase, Cell_Du, amplitude);
                        AddCell(newCell);
                        IncrementTotalAmplitude(amplitude);
                    }
                    break;

            }
        }

        private void AddCell(Cell cell)
        {
            CellQueue.Enqueue(cell);

        }

        private void IncrementTotalAmplitude(long amplitude)
        {
            // Zero amplitudes are left out of the total, the minimum and the list. A MinAmplitude
            // of 0 means no sample yet, so the first positive value becomes the minimum.
            if (amplitude > 0)
            {
                TotalAmplitude = TotalAmplitude + amplitude;
                if (MinAmplitude == 0)
                {
                    MinAmplitude = amplitude;
                }
                else
                {
                    if (amplitude < MinAmplitude)
                    {
                        MinAmplitude = amplitude;
                    }
                }

                this.AmplitudeList.Add(amplitude);

            }
        }
    }

    /// <summary>
    /// One range cell of a radial, carrying the message's azimuths, start range and cell duration
    /// plus its own number and amplitude. Distance subtracts one from the 1-based cell number so
    /// that cell 1 sits at Start_Rg: Cell_Du 50e-9 s, Start_Rg 0 and Cell_NU 101 give about 749.5
    /// m.
    /// </summary>
    public class Cell
    {

        public Cell(double start_Az, double end_Az, long start_Rg, long cell_Nu, Double cell_Du, long amplitude)
        {
            Start_Az = start_Az;
            End_Az = end_Az;
            Start_Rg = start_Rg;
            this.Cell_NU = cell_Nu;
            Cell_Du = cell_Du;
            Amplitude = amplitude;
        }

        // raw
        public double Start_Az { get; private set; }
        public double End_Az { get; private set; }
        public long Start_Rg { get; private set; }
        public long Cell_NU { get; private set; }
        public Double Cell_Du { get; private set; }
        public long Amplitude { get; private set; }

        //derived
        public double Distance { get { return (Cell_Du * ((Start_Rg + Cell_NU - 1)) * Cat240Message.c)/(2); } }



        public override String ToString()
        {
            return String.Format("Cell = {0}  Dist = {1} Amplitude = {2}", Cell_NU, Distance, Amplitude);
        }

    }




}
