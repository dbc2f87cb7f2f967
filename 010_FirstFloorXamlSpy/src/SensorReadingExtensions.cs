/*
 * Converts Windows sensor readings into XamlSpy reading-info objects, with one CreateInfo overload
 * per reading type, copying the values and the timestamp. Accelerometer, gyrometer and
 * orientation-sensor values are rounded to three decimals, while compass, inclinometer and light
 * values are copied unchanged. Every overload returns null for a null input.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Windows.Devices.Sensors;

namespace FirstFloor.XamlSpy {
    public static class SensorReadingExtensions {
        public static AccelerometerReadingInfo CreateInfo(this AccelerometerReading reading) {
            if (reading == null) {
                return null;
            }
            // Example: an AccelerationX of 0.98765 becomes 0.988; Math.Round sends an exact
            // midpoint to the even digit.
            return new AccelerometerReadingInfo {
                AccelerationX = Math.Round(reading.AccelerationX, 3),
                AccelerationY = Math.Round(reading.AccelerationY, 3),
                AccelerationZ = Math.Round(reading.AccelerationZ, 3),
                Timestamp = reading.Timestamp
            };
        }

        public static CompassReadingInfo CreateInfo(this CompassReading reading) {
            if (reading == null) {
                return null;
            }
            return new CompassReadingInfo {
                HeadingMagneticNorth = reading.HeadingMagneticNorth,
                HeadingTrueNorth = reading.HeadingTrueNorth,
                Timestamp = reading.Timestamp
            };
        }

        /// <summary>
        /// Angular velocities are rounded to three decimals, the same way as the accelerometer
        /// values.
        /// </summary>
        public static GyrometerReadingInfo CreateInfo(this GyrometerReading reading) {
            if (reading == null) {
                return null;
            }
            return new GyrometerReadingInfo {
                AngularVelocityX = Math.Round(reading.AngularVelocityX, 3),
                AngularVelocityY = Math.Round(reading.AngularVelocityY, 3),
                AngularVelocityZ = Math.Round(reading.AngularVelocityZ, 3),
                Timestamp = reading.Timestamp
            };
        }

        public static InclinometerReadingInfo CreateInfo(this InclinometerReading reading) {
            if (reading == null) {
                return null;
            }
            return new InclinometerReadingInfo {
                PitchDegrees = reading.PitchDegrees,
                RollDegrees = reading.RollDegrees,
                YawDegrees = reading.YawDegrees,
                Timestamp = reading.Timestamp
            };
        }

        public static OrientationSensorReadingInfo CreateInfo(this OrientationSensorReading reading) {
            if (reading == null) {
                return null;
            }
            // The four quaternion components and all nine rotation-matrix entries are each rounded
            // to three decimals; they are single-precision values that are widened to double for
            // Math.Round.
            return new OrientationSensorReadingInfo {
                QuaternionW = Math.Round(reading.Quaternion.W, 3),
                QuaternionX = Math.Round(reading.Quaternion.X, 3),
                QuaternionY = Math.Round(reading.Quaternion.Y, 3),
                QuaternionZ = Math.Round(reading.Quaternion.Z, 3),
                RotationM11 = Math.Round(reading.RotationMatrix.M11, 3),
                RotationM12 = Math.Round(reading.RotationMatrix.M12, 3),
                RotationM13 = Math.Round(reading.RotationMatrix.M13, 3),
                RotationM21 = Math.Round(reading.RotationMatrix.M21, 3),
                RotationM22 = Math.Round(reading.RotationMatrix.M22, 3),
                RotationM23 = Math.Round(reading.RotationMatrix.M23, 3),
                RotationM31 = Math.Round(reading.RotationMatrix.M31, 3),
                RotationM32 = Math.Round(reading.RotationMatrix.M32, 3),
                RotationM33 = Math.Round(reading.RotationMatrix.M33, 3),
                Timestamp = reading.Timestamp
            };
        }

        public static LightSensorReadingInfo CreateInfo(this LightSensorReading reading) {
            if (reading == null) {
                return null;
            }
            return new LightSensorReadingInfo {
                IlluminanceInLux = reading.IlluminanceInLux,
                Timestamp = reading.Timestamp
            };
        }

        /// <summary>
        /// Unlike the other overloads this one takes the sensor rather than a reading. It polls
        /// GetCurrentOrientation once, stores the enum value's name as text, and stamps the local
        /// time of the call because there is no reading object to take a timestamp from.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static SimpleOrientationSensorReadingInfo CreateInfo(this SimpleOrientationSensor sensor) {
            if (sensor == null) {
                return null;
            }
            return new SimpleOrientationSensorReadingInfo {
                Orientation = sensor.GetCurrentOrientation().ToString(),
                Timestamp = DateTime.Now
            };
        }
    }
}
