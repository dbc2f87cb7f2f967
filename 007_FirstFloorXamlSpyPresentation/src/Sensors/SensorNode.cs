/*
 * Shows one sensor reading as a list of named text values. The constructor fixes the node's
 * display name and its reading type from the first reading, then hands it to Update. Update stores
 * each new reading and rewrites the property rows if they already exist. LoadProperties builds a
 * fresh collection from the stored reading. Both paths call PopulateProperties. It tests the
 * reading against each known reading type in a fixed order, adds that type's formatted values, and
 * raises one collection-changed notification.
 */
namespace FirstFloor.XamlSpy.Presentation.Sensors
{
    using System;
    using System.ComponentModel;
    using FirstFloor.XamlSpy.ComponentModel;
    using FirstFloor.XamlSpy.Text;

    /// <summary>
    /// A node whose properties come from one SensorReadingInfo, which Update replaces as newer
    /// readings arrive.
    /// </summary>
    public class SensorNode : Node
    {
        /// <summary>
        /// The most recent reading passed to Update; LoadProperties builds its rows from this.
        /// </summary>
        private SensorReadingInfo reading;
        private Type sensorReadingType;

        /// <summary>
        /// A null reading throws before any state is set.
        /// </summary>
        public SensorNode(IHierarchicalViewModel owner, SensorReadingInfo reading)
            : base(owner)
        {
            if (reading == null)
            {
                throw new ArgumentNullException("reading");
            }

            // The name comes from the first reading only; later readings passed to Update do not
            // change DisplayName, so the Name row keeps this text.
            DisplayName = reading.ToString();
            Capabilities = NodeCapabilities.Properties;
            // The runtime type of the first reading is kept so
            // SensorsNode.GetSensorNodeByReadingType can find this node again for a later reading
            // of the same type.
            SensorReadingType = reading.GetType();
            // Update stores the reading in the field that LoadProperties reads. The node can
            // therefore build its properties without being given the reading again.
            Update(reading);
        }

        /// <summary>
        /// The definitions are static, so every SensorNode shares one instance per row. Each passes
        /// a row name, the string "Values" and a description to PropertyDefinition.Create. The
        /// Timestamp row is used for every reading type; the others are used only by the branch of
        /// PopulateProperties that matches their reading type.
        /// </summary>
        private static readonly PropertyDefinition TimestampProperty = PropertyDefinition.Create("Timestamp", null, "Values", null, "Timestamp associated with the time when the reading was obtained.");
        private static readonly PropertyDefinition AccelerationXProperty = PropertyDefinition.Create("AccelerationX", null, "Values", null, "Acceleration reading in the x axis.");
        private static readonly PropertyDefinition AccelerationYProperty = PropertyDefinition.Create("AccelerationY", null, "Values", null, "Acceleration reading in the y axis.");
        private static readonly PropertyDefinition AccelerationZProperty = PropertyDefinition.Create("AccelerationZ", null, "Values", null, "Acceleration reading in the z axis.");
        private static readonly PropertyDefinition RemainingChargePercentProperty = PropertyDefinition.Create("RemainingChargePercent", null, "Values", null, "Current battery charge in percent.");
        private static readonly PropertyDefinition RemainingDischargeTimeProperty = PropertyDefinition.Create("RemainingDischargeTime", null, "Values", null, "Estimated time until the battery is fully discharged.");
        private static readonly PropertyDefinition HeadingMagneticNorthProperty = PropertyDefinition.Create("HeadingMagneticNorth", null, "Values", null, "The heading relative to the magnetic north expressed as degrees.");
        private static readonly PropertyDefinition HeadingTrueNorthProperty = PropertyDefinition.Create("HeadingTrueNorth", null, "Values", null, "The heading relative to the geographic north expressed as degrees.");
        private static readonly PropertyDefinition AngularVelocityXProperty = PropertyDefinition.Create("AngularVelocityX", null, "Values", null, "Angular velocity along the x axis of the gyrometer measured in degrees per second.");
        private static readonly PropertyDefinition AngularVelocityYProperty = PropertyDefinition.Create("AngularVelocityY", null, "Values", null, "Angular velocity along the y axis of the gyrometer measured in degrees per second.");
        private static readonly PropertyDefinition AngularVelocityZProperty = PropertyDefinition.Create("AngularVelocityZ", null, "Values", null, "Angular velocity along the z axis of the gyrometer measured in degrees per second.");
        private static readonly PropertyDefinition PitchProperty = PropertyDefinition.Create("Pitch", null, "Values", null, "Current inclinometer pitch reading in degrees.");
        private static readonly PropertyDefinition RollProperty = PropertyDefinition.Create("Roll", null, "Values", null, "Current inclinometer roll reading in degrees.");
        private static readonly PropertyDefinition YawProperty = PropertyDefinition.Create("Yaw", null, "Values", null, "Current inclinometer yaw reading in degrees.");
        private static readonly PropertyDefinition IlluminanceInLuxProperty = PropertyDefinition.Create("IlluminanceInLux", null, "Values", null, "Current illuminance value in lux as reported by the light sensor.");
        private static readonly PropertyDefinition QuaternionWProperty = PropertyDefinition.Create("QuaternionW", null, "Values", null, "A quaternion W value that can be used to derive the rotation around an arbitrary axis.");
        private static readonly PropertyDefinition QuaternionXProperty = PropertyDefinition.Create("QuaternionX", null, "Values", null, "A quaternion X value that can be used to derive the rotation around an arbitrary axis.");
        private static readonly PropertyDefinition QuaternionYProperty = PropertyDefinition.Create("QuaternionY", null, "Values", null, "A quaternion Y value that can be used to derive the rotation around an arbitrary axis.");
        private static readonly PropertyDefinition QuaternionZProperty = PropertyDefinition.Create("QuaternionZ", null, "Values", null, "A quaternion Z value that can be used to derive the rotation around an arbitrary axis.");
        private static readonly PropertyDefinition RotationM11Property = PropertyDefinition.Create("RotationM11", null, "Values", null, "The rotation matrix M11 value.");
        private static readonly PropertyDefinition RotationM12Property = PropertyDefinition.Create("RotationM12", null, "Values", null, "The rotation matrix M12 value.");
        private static readonly PropertyDefinition RotationM13Property = PropertyDefinition.Create("RotationM13", null, "Values", null, "The rotation matrix M13 value.");
        private static readonly PropertyDefinition RotationM21Property = PropertyDefinition.Create("RotationM21", null, "Values", null, "The rotation matrix M21 value.");
        private static readonly PropertyDefinition RotationM22Property = PropertyDefinition.Create("RotationM22", null, "Values", null, "The rotation matrix M22 value.");
        private static readonly PropertyDefinition RotationM23Property = PropertyDefinition.Create("RotationM23", null, "Values", null, "The rotation matrix M23 reading value.");
        private static readonly PropertyDefinition RotationM31Property = PropertyDefinition.Create("RotationM31", null, "Values", null, "The rotation matrix M31 value.");
        private static readonly PropertyDefinition RotationM32Property = PropertyDefinition.Create("RotationM32", null, "Values", null, "The rotation matrix M32 value.");
        private static readonly PropertyDefinition RotationM33Property = PropertyDefinition.Create("RotationM33", null, "Values", null, "The rotation matrix M33 value.");
        private static readonly PropertyDefinition OrientationProperty = PropertyDefinition.Create("Orientation", null, "Values", null, "The simple orientation reading.");

        /// <summary>
        /// Set once in the constructor and only read afterwards; GetSensorNodeByReadingType
        /// compares it by exact type equality.
        /// </summary>
        public Type SensorReadingType
        {
            get { return sensorReadingType; }
            private set { sensorReadingType = value; }
        }

        /// <summary>
        /// Null throws ArgumentNullException, and nothing is changed.
        /// </summary>
        public void Update(SensorReadingInfo reading)
        {
            if (reading == null)
            {
                throw new ArgumentNullException("reading");
            }

            // Rows are rewritten in place only when GetProperties returns a non-null result whose
            // Collection is also non-null; otherwise only the stored reading changes, and
            // LoadProperties later builds the rows from it.
            var properties = GetProperties();
            if (properties != null && properties.Collection != null)
            {
                // The cast expects the ObservablePropertyCollection that LoadProperties creates; a
                // collection of any other type would throw InvalidCastException here.
                PopulateProperties((ObservablePropertyCollection)properties.Collection, reading);
            }

            // The new reading is stored after the rows are rewritten, so both hold the same
            // reading once Update returns.
            this.reading = reading;
        }

        /// <summary>
        /// Each call creates a new collection and fills it from the stored reading.
        /// </summary>
        protected override PropertyCollection LoadProperties()
        {
            var properties = new ObservablePropertyCollection();
            PopulateProperties(properties, reading);
            return properties;
        }

        /// <summary>
        /// The checks run in a fixed order and the first matching reading type wins and returns
        /// early. A reading of none of these types gets only the Name and Timestamp rows.
        /// OnCollectionChanged is called exactly once on every path, after all rows for that
        /// reading have been added.
        /// </summary>
        private void PopulateProperties(ObservablePropertyCollection properties, SensorReadingInfo reading)
        {
            // Clearing first makes a repeat call with a newer reading replace the rows instead of
            // adding to them.
            properties.ClearProperties();
            properties.AddProperty(PropertyCollection.NameProperty, DisplayName);

            // The invariant culture fixes the format, so a time of 14:03:07.25 shows as
            // [14:03:07.25]: hours on a 24-hour clock, then hundredths of a second.
            properties.AddProperty(TimestampProperty, string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0:HH:mm:ss.ff}]", reading.Timestamp));

            var accelerometerReading = reading as AccelerometerReadingInfo;
            if (accelerometerReading != null)
            {
                // The "F2" format keeps two decimal places, so an AccelerationX of 0.9812 is shown
                // rounded as 0.98.
                properties.AddProperty(AccelerationXProperty, TextFormatter.Format("{0:F2}", accelerometerReading.AccelerationX));
                properties.AddProperty(AccelerationYProperty, TextFormatter.Format("{0:F2}", accelerometerReading.AccelerationY));
                properties.AddProperty(AccelerationZProperty, TextFormatter.Format("{0:F2}", accelerometerReading.AccelerationZ));
                properties.OnCollectionChanged();
                return;
            }

            var batteryReading = reading as BatteryReadingInfo;
            if (batteryReading != null)
            {
                // The percentage is cast to double before it is passed to FormatPercentage,
                // together with the argument 0.
                properties.AddProperty(RemainingChargePercentProperty, TextFormatter.FormatPercentage((double)batteryReading.RemainingChargePercent, 0));
                properties.AddProperty(RemainingDischargeTimeProperty, TextFormatter.FormatTimeSpan(batteryReading.RemainingDischargeTime));
                properties.OnCollectionChanged();
                return;
            }

            var compassReading = reading as CompassReadingInfo;
            if (compassReading != null)
            {
                properties.AddProperty(HeadingMagneticNorthProperty, TextFormatter.FormatDegrees(compassReading.HeadingMagneticNorth));
                // HeadingTrueNorth is nullable. When it has no value, the row shows the literal
                // "n/a" instead of a formatted heading.
                var headingTrueNorth = "n/a";
                if (compassReading.HeadingTrueNorth.HasValue)
                {
                    headingTrueNorth = TextFormatter.FormatDegrees(compassReading.HeadingTrueNorth.Value);
                }
                properties.AddProperty(HeadingTrueNorthProperty, headingTrueNorth);
                properties.OnCollectionChanged();
                return;
            }

            var gyrometerReading = reading as GyrometerReadingInfo;
            if (gyrometerReading != null)
            {
                properties.AddProperty(AngularVelocityXProperty, TextFormatter.Format("{0:F2}", gyrometerReading.AngularVelocityX));
                properties.AddProperty(AngularVelocityYProperty, TextFormatter.Format("{0:F2}", gyrometerReading.AngularVelocityY));
                properties.AddProperty(AngularVelocityZProperty, TextFormatter.Format("{0:F2}", gyrometerReading.AngularVelocityZ));
                properties.OnCollectionChanged();
                return;
            }

            var inclinometerReading = reading as InclinometerReadingInfo;
            if (inclinometerReading != null)
            {
                properties.AddProperty(PitchProperty, TextFormatter.FormatDegrees(inclinometerReading.PitchDegrees));
                properties.AddProperty(RollProperty, TextFormatter.FormatDegrees(inclinometerReading.RollDegrees));
                properties.AddProperty(YawProperty, TextFormatter.FormatDegrees(inclinometerReading.YawDegrees));
                properties.OnCollectionChanged();
                return;
            }

            var lightSensorReading = reading as LightSensorReadingInfo;
            if (lightSensorReading != null)
            {
                // Unlike the other numeric rows, the "{0}" format sets no number of decimal
                // places.
                properties.AddProperty(IlluminanceInLuxProperty, TextFormatter.Format("{0}", lightSensorReading.IlluminanceInLux));
                properties.OnCollectionChanged();
                return;
            }

            var orientationReading = reading as OrientationSensorReadingInfo;
            if (orientationReading != null)
            {
                // The four quaternion values and the nine rotation-matrix values are all formatted
                // with two decimal places.
                properties.AddProperty(QuaternionWProperty, TextFormatter.Format("{0:F2}", orientationReading.QuaternionW));
                properties.AddProperty(QuaternionXProperty, TextFormatter.Format("{0:F2}", orientationReading.QuaternionX));
                properties.AddProperty(QuaternionYProperty, TextFormatter.Format("{0:F2}", orientationReading.QuaternionY));
                properties.AddProperty(QuaternionZProperty, TextFormatter.Format("{0:F2}", orientationReading.QuaternionZ));
                properties.AddProperty(RotationM11Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM11));
                properties.AddProperty(RotationM12Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM12));
                properties.AddProperty(RotationM13Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM13));
                properties.AddProperty(RotationM21Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM21));
                properties.AddProperty(RotationM22Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM22));
                properties.AddProperty(RotationM23Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM23));
                properties.AddProperty(RotationM31Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM31));
                properties.AddProperty(RotationM32Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM32));
                properties.AddProperty(RotationM33Property, TextFormatter.Format("{0:F2}", orientationReading.RotationM33));
                properties.OnCollectionChanged();
                return;
            }

            var simpleOrientationReading = reading as SimpleOrientationSensorReadingInfo;
            if (simpleOrientationReading != null)
            {
                // The Orientation value is added as it is, without going through TextFormatter.
                properties.AddProperty(OrientationProperty, simpleOrientationReading.Orientation);
                properties.OnCollectionChanged();
                return;
            }

            // Reached only when no known reading type matched; the notification still fires so
            // listeners see the cleared Name and Timestamp rows.
            properties.OnCollectionChanged();
        }
    }
}
