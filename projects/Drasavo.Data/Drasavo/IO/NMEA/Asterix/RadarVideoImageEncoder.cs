/*
 * Turns batches of decoded CAT240 messages into a set of strong cells and plots cells on a square
 * pixel buffer. A background thread polls the decoder once a second. When ProcessDataInStack
 * reports a completed batch, ProcessQueue drains MessageQueue, keeps each cell that beats an
 * amplitude threshold in a fresh CellsToPaint bag, and then invokes OnImageComplete. PaintCell
 * maps a cell to pixel coordinates on a buffer sized by PixelRadius, using the decoder's largest
 * sample count as full range.
 */
using Drasavo.Data.General;
using Drasavo.IO.Spatial;
using Drasavo.Quamero;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace Drasavo.IO.NMEA.Asterix
{
    public class RadarVideoImageEncoder
    {

        ConcurrentBag<Cell> cellsToPaintBag;
        int pixelRadius;
        public double Gain { get; set; } = 1.5;
     

        public RadarVideoImageEncoder(MessageDecoder messageDecoder)
        {
            this.messageDecoder = messageDecoder;
        }

       

        public Boolean IsRunning { get;  private set; }
        public Action OnImageComplete { get; set; }


        int width;
        int height;

        public void ShutDown()
        {
            IsRunning = false;
        }
     
        /// <summary>
        /// IsRunning becomes true only once the new thread runs. ShutDown clears it, and the loop
        /// ends after its current one-second sleep.
        /// </summary>
        public void StartUp()
        {
            thread = new Thread(ThreadCylce);
            thread.Start();
        }

        Thread thread;
        MessageDecoder messageDecoder;
        void ThreadCylce()
        {
            int count = 0;
            IsRunning = true;
            while (IsRunning)
            {
                count++;
                System.Console.WriteLine($"running loop {count}");
                if (messageDecoder.ProcessDataInStack())
                {
                    this.ProcessQueue();
                }

                Thread.Sleep(1000);
            }
        }
        public ConcurrentBag<Cell> CellsToPaint { get { return cellsToPaintBag; } }
        void ProcessQueue()
        {
            //protect image re draws
            cellsToPaintBag = new ConcurrentBag<Cell>();
            AsterixMessage asterixMessage;

            while (this.messageDecoder.MessageQueue.Count > 0)
            {
                // When PerformanceTuner refuses work, nothing is dequeued and the loop sleeps
                // through PerformanceTuner.Sleep before checking again, so messages wait rather
                // than being dropped.
                if (PerformanceTuner.CanProcessRadarImage && this.messageDecoder.MessageQueue.TryDequeue(out asterixMessage))
                {
                    if (asterixMessage != null && asterixMessage.Cat == 240)
                    {
                        Cat240Message message = (Cat240Message)asterixMessage;
                        Cell cell;
                        int start = 0;

                        while (message.CellQueue.Count() > 0)
                        {
                            message.CellQueue.TryDequeue(out cell);

                            // This value is the same for every cell of a message: with
                            // MeanAmplitude 10, AverageAmplitudeCellVaraince 0.05 and NB_Cells 200
                            // it is 10 + 0.05 × 100 = 15.
                            double startAmplitude = message.MeanAmplitude + (message.AverageAmplitudeCellVaraince * message.NB_Cells / 2);

                            AddCellToBag(cell, startAmplitude, message.AverageAmplitudeCellVaraince, false);

                            start++;
                        }
                    }
                }
                else
                {
                    PerformanceTuner.Sleep("Radar Image Processor");
                }
            }

            Action action = this.OnImageComplete;
            if (action != null)
            {
                action();
            }

        }

        /// <summary>
        /// Setting the radius makes the image 2 × radius pixels on each side.
        /// </summary>
        public int PixelRadius { get { return pixelRadius; } set { pixelRadius = value; 
                int num = 2 * pixelRadius;
                if(height!=num || width != num)
                {
                    height = width = 2 * pixelRadius;
                }
      
            }  } // image is square  

        public int Width { get { return width; } }

        public int Height { get { return height; } }

        /// <summary>
        /// The threshold falls linearly with cell number, and a cell is kept when its amplitude
        /// exceeds threshold × (1 + Gain). Continuing the example, cell 100 has a threshold of 15 −
        /// 5 = 10, so with Gain 1.5 it needs more than 25. includeCellEnd is not used here.
        /// </summary>
        void AddCellToBag(Cell cell, double startAmplitude, double amplitudeVariance, bool includeCellEnd = false)
        {
            double threshold = startAmplitude - amplitudeVariance * (cell.Cell_NU);
            if(cell.Amplitude > threshold + threshold*Gain)
            {
                cellsToPaintBag.Add(cell);
            }
        }
       

        public void PaintCell(Cell cell, byte[] data,  bool includeCellEnd = false)
        {
            try
            {
                double cellPixelDist = 0;
                byte amplitude = 0;
                // Scales range so that Cat240SampleCount reaches the image edge: with radius 300,
                // a count of 1000 and cell 500, the distance is 300 / 1000 × 500 = 150 pixels.
                cellPixelDist = (double)((double)this.height / 2 / (double)(messageDecoder.Cat240SampleCount)) * (cell.Start_Rg + cell.Cell_NU);
                double az1 = (cell.Start_Az) * Math.PI / 180;
                // Azimuth 0 points up and angles increase clockwise; at 90 degrees the example
                // point lands at (450, 300).
                double cx = Math.Sin(az1) * cellPixelDist;
                double cy = Math.Cos(az1) * cellPixelDist * -1;
                GPoint origin = new GPoint(0.5 * width, 0.5 * height);
                GPoint pt1 = origin + new GPoint(cx, cy);

                // Every painted cell uses the same fixed value; the cell's amplitude only decided
                // whether it was kept.
                amplitude =  0xcc;

                Paint(pt1, amplitude, data);
               
                

                if (includeCellEnd)
                {
                    //end of current radial
                    double az2 = (cell.End_Az) * Math.PI / 180;
                    double cx2 = Math.Sin(az2) * cellPixelDist;
                    double cy2 = Math.Cos(az2) * cellPixelDist * -1;
                    GPoint pt2 = origin + new GPoint(cx2, cy2);
                    Paint(pt2, amplitude,data);
                }

            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }
        private void Paint(GPoint pt, byte amp, byte[] data )
        {
            //pixel data expected in BGR order
            // assumes pt in same space of pixelData array
            // RGB expected in a 4 byte block one byte unused
            int x = (int)pt.x;
            int y = (int)pt.y;

            // Calculate location in byte array
            int index = (width * (y * 4)) + (x * 4) +3 ;
            if (index < data.Count())
            {
                data[index] =  amp;
            }
        }


    }
}
