namespace Quamero.SkiaUI.Utils.S100
{
    using Drasavo.Data.General;
    using System;
    using System.IO;

    /// <summary>
    /// S102DisplaySettings
    /// </summary>
    public class S102DisplaySettings
    {
        /// <summary>
        /// The very shallow water
        /// </summary>
        private double veryShallowWater;
        /// <summary>
        /// The medium shallow water
        /// </summary>
        private double mediumShallowWater;
        /// <summary>
        /// The medium deep water
        /// </summary>
        private double mediumDeepWater;
        /// <summary>
        /// The no go depth
        /// </summary>
        private double noGoDepth;
        /// <summary>
        /// The nearly no go depth
        /// </summary>
        private double nearlyNoGoDepth;
        /// <summary>
        /// The colour palette
        /// </summary>
        private int colourPalette;

        /// <summary>
        /// The lock
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Load Settings from file.
        /// </summary>
        /// <param name="filePath">Input path to source settings file.</param>
        /// <returns>Null if load failed.</returns>
        public static S102DisplaySettings LoadFromFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    using (FileStream stream = File.OpenRead(filePath))
                    {
                        // Any exception from opening or reading the file is swallowed and null is
                        // returned. A read that fails partway still returns settings, because Read
                        // catches its own errors.
                        return LoadFromStream(stream);
                    }
                }
                return null;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Loads from stream.
        /// </summary>
        /// <param name="stream">Stream object to load from.</param>
        /// <returns>Loaded DisplaySettings.</returns>
        public static S102DisplaySettings LoadFromStream(Stream stream)
        {
            S102DisplaySettings settings = new S102DisplaySettings();
            settings.Read(stream);
            return settings;
        }

        /// <summary>
        /// Gets or sets the alpha.
        /// </summary>
        /// <value>
        /// The alpha.
        /// </value>
        public Byte Alpha { get; set; } = 50;

        /// <summary>
        /// Initializes a new instance of the <see cref="S102DisplaySettings"/> class.
        /// </summary>
        public S102DisplaySettings()
        {
            // These defaults stay in place for any field that Read does not reach when a stream
            // ends early.
            this.Version = 1;
            this.ColourPalette = 1;
            this.VeryShallowWater = 5;
            this.MediumShallowWater = 10;
            this.MediumDeepWater = 30;
            this.NearlyNoGoDepth = 7;
            this.NoGoDepth = 6;
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the very shallow water.
        /// </summary>
        /// <value>
        /// The very shallow water.
        /// </value>
        public double VeryShallowWater
        {
            get
            {
                return this.veryShallowWater;
            }
            set
            {
                this.veryShallowWater = value;
            }
        }

        /// <summary>
        /// Gets or sets the medium shallow water.
        /// </summary>
        /// <value>
        /// The medium shallow water.
        /// </value>
        public double MediumShallowWater
        {
            get
            {
                return this.mediumShallowWater;
            }
            set
            {
                this.mediumShallowWater = value;
            }
        }

        /// <summary>
        /// Gets or sets the medium deep water.
        /// </summary>
        /// <value>
        /// The medium deep water.
        /// </value>
        public double MediumDeepWater
        {
            get
            {
                return this.mediumDeepWater;
            }
            set
            {
                this.mediumDeepWater = value;
            }
        }

        /// <summary>
        /// Gets or sets the no go depth.
        /// </summary>
        /// <value>
        /// The no go depth.
        /// </value>
        public double NoGoDepth
        {
            get
            {
                return this.noGoDepth;
            }
            set
            {
                this.noGoDepth = value;
            }
        }

        /// <summary>
        /// Gets or sets the nearly no go depth.
        /// </summary>
        /// <value>
        /// The nearly no go depth.
        /// </value>
        public double NearlyNoGoDepth
        {
            get
            {
                return this.nearlyNoGoDepth;
            }
            set
            {
                this.nearlyNoGoDepth = value;
            }
        }

        /// <summary>
        /// Gets the safety contour depth.
        /// </summary>
        /// <value>
        /// The safety contour depth.
        /// </value>
        public double SafetyContourDepth
        {
            get
            {
                // The safety contour stays at the medium shallow boundary in both shading modes.
                if (!FourShades)
                {
                    return this.MediumShallowWater;
                }
                else
                {
                    return this.MediumShallowWater;
                }
            }
        }

        /// <summary>
        /// Gets or sets the colour palette.
        /// </summary>
        /// <value>
        /// The colour palette.
        /// </value>
        public int ColourPalette
        {
            get
            {
                return this.colourPalette;
            }

            set
            {
                this.colourPalette = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [four shades].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [four shades]; otherwise, <c>false</c>.
        /// </value>
        public bool FourShades { get; set; }

        /// <summary>
        /// Save settings to file.
        /// </summary>
        /// <param name="filePath">Input path to target settings file.</param>
        public void Save(string filePath)
        {
            try
            {
                lock (_lock)
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (!fileInfo.Directory.Exists)
                    {
                        //// Create the directory if necessary.
                        Directory.CreateDirectory(fileInfo.DirectoryName);
                    }
                    // File.OpenWrite does not truncate the file, so a shorter write leaves old
                    // bytes after the new content.
                    using (FileStream fileStream = File.OpenWrite(filePath))
                    {
                        // The lock only serializes saves made through this instance; it does not
                        // guard other instances writing the same file.
                        this.Write(fileStream);
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Read Settings from stream.
        /// </summary>
        /// <param name="stream">Stream object to load from.</param>        
        public void Read(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                try
                {
                    // The field order here must match Write exactly, since the binary format
                    // carries no field names.
                    this.Version = reader.ReadInt32();
                    this.ColourPalette = reader.ReadInt32();
                    this.VeryShallowWater = reader.ReadDouble();
                    this.MediumShallowWater = reader.ReadDouble();
                    this.MediumDeepWater = reader.ReadDouble();
                    this.NearlyNoGoDepth = reader.ReadDouble();
                    this.NoGoDepth = reader.ReadDouble();
                    this.FourShades = reader.ReadBoolean();

                }
                catch { }

            }


        }

        /// <summary>
        /// Write Settings to stream.
        /// </summary>
        /// <param name="stream">Stream object to write to.</param>
        public void Write(Stream stream)
        {
            // Disposing the BinaryWriter also closes the underlying stream.
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                try
                {
                    // Version is written as it stands, and Read does not check it against any
                    // expected value.
                    writer.Write(Version);
                    writer.Write(ColourPalette);
                    writer.Write(VeryShallowWater);
                    writer.Write(MediumShallowWater);
                    writer.Write(MediumDeepWater);
                    writer.Write(NearlyNoGoDepth);
                    writer.Write(NoGoDepth);
                    writer.Write(FourShades);

                }

                catch { }
            }
        }

        public bool Equals(S102DisplaySettings settings)
        {
            // Equality is split so callers can compare the shading parameters and the no-go depths
            // separately.
            return EqualsBase(settings) && EqualsNoGo(settings);
        }

        public bool EqualsBase(S102DisplaySettings settings)
        {
            if (settings == null) return false;
            if (Object.ReferenceEquals(this, settings)) return true;
            if (this.GetType() != settings.GetType()) return false;

            // Version and Alpha are not compared, so settings that differ only in those fields
            // count as equal.
            return VeryShallowWater == settings.VeryShallowWater
               && MediumShallowWater == settings.MediumShallowWater
               && MediumDeepWater == settings.MediumDeepWater
               && ColourPalette == settings.ColourPalette
               && FourShades == settings.FourShades;
        }

        public bool EqualsNoGo(S102DisplaySettings settings)
        {
            if (settings == null) return false;
            if (Object.ReferenceEquals(this, settings)) return true;
            if (this.GetType() != settings.GetType()) return false;

            return NearlyNoGoDepth == settings.NearlyNoGoDepth
                && NoGoDepth == settings.NoGoDepth;
        }

    }
}
