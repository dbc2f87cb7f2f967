#if VISUALIZER
namespace FirstFloor.XamlSpy.Visualizer
#else
namespace FirstFloor.XamlSpy
#endif
{
    using System;
    using System.Globalization;

    class Settings
    {
        public static Settings Current
        {
            get { return current; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                current = value;
            }
        }

        private CultureInfo cultureInfo = CultureInfo.InvariantCulture;
        public CultureInfo CultureInfo
        {
            get { return cultureInfo; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                cultureInfo = value;
            }
        }

        private string colorFormat = "#{0:X8}";
        public string ColorFormat
        {
            get { return colorFormat; }
            set
            {
                TestFormat(value, 0);
                colorFormat = value;
            }
        }

        private string dateTimeFormat = "{0:G}";
        public string DateTimeFormat
        {
            get { return dateTimeFormat; }
            set
            {
                TestFormat(value, DateTime.MaxValue);
                dateTimeFormat = value;
            }
        }

        private string floatFormat = "{0:0.###}";
        public string FloatFormat
        {
            get { return floatFormat; }
            set
            {
                TestFormat(value, 0.0);
                floatFormat = value;
            }
        }

        private string integerFormat = "{0:G}";
        public string IntegerFormat
        {
            get { return integerFormat; }
            set
            {
                TestFormat(value, 0);
                integerFormat = value;
            }
        }

        private string timeSpanFormat = "{0:G}";
        public string TimeSpanFormat
        {
            get { return timeSpanFormat; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                TestFormat(value, TimeSpan.Zero);
                timeSpanFormat = value;
            }
        }

        private int maxDynamicMemberCount = 101;
        public int MaxDynamicMemberCount
        {
            get { return maxDynamicMemberCount; }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                maxDynamicMemberCount = value;
            }
        }

        private static void TestFormat(string format, object value)
        {
            if (format == null)
            {
                throw new ArgumentNullException("format");
            }
            try
            {
                string.Format(format, value);
            }
            catch (Exception)
            {
                throw new ArgumentException(TextFormatter.Format("Value {0} is not a valid format", format), "value");
            }
        }

        private static Settings current = new Settings();
    }
}
