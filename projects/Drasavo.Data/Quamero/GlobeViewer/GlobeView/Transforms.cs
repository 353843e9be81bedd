/*
 * Holds the view matrices. full starts as the identity and the other four start all-zero; setting
 * RotationAngle rebuilds rotation from an angle in degrees.
 */
using System;
using Drasavo.IO.Spatial;
using System.Numerics;

namespace Quamero.GlobeViewer.GlobeView
{
    public class Transforms
    {
        public Matrix3x2 full;
        public Matrix3x2 origin;
        public Matrix3x2 rotation;
        private double rotationAngle;
        public Matrix3x2 scale;
        public Matrix3x2 translation;

        public Transforms() {

            this.full = Matrix3x2.Identity;
            this.origin = new Matrix3x2();
            this.rotation = new Matrix3x2();
            this.scale = new Matrix3x2();
            this.translation = new Matrix3x2();
        }

        public double RotationAngle {
            get {
                return this.rotationAngle;
            }
            set {
                this.rotationAngle = value;
                // Converts degrees to radians by dividing by 180/π, so 90 gives about 1.5708, cast
                // to float.
                this.rotation = Matrix3x2.CreateRotation((float)(this.rotationAngle / (180.0 / Math.PI)));
            }
        }
    }
}
