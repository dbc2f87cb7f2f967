namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// Invariant text of a Point.
    /// </summary>
    public class InvariantPointConverter : InvariantTypeConverter
    {
        public InvariantPointConverter()
            : base(new System.Windows.PointConverter())
        {
        }
    }

    /// <summary>
    /// Invariant text of a Rect.
    /// </summary>
    public class InvariantRectConverter : InvariantTypeConverter
    {
        public InvariantRectConverter()
            : base(new System.Windows.RectConverter())
        {
        }
    }

    /// <summary>
    /// Invariant text of a Size.
    /// </summary>
    public class InvariantSizeConverter : InvariantTypeConverter
    {
        public InvariantSizeConverter()
            : base(new System.Windows.SizeConverter())
        {
        }
    }

    /// <summary>
    /// Invariant text of a Thickness.
    /// </summary>
    public class InvariantThicknessConverter : InvariantTypeConverter
    {
        public InvariantThicknessConverter()
            : base(new System.Windows.ThicknessConverter())
        {
        }
    }

    /// <summary>
    /// Invariant text of a CornerRadius.
    /// </summary>
    public class InvariantCornerRadiusConverter : InvariantTypeConverter
    {
        public InvariantCornerRadiusConverter()
            : base(new System.Windows.CornerRadiusConverter())
        {
        }
    }

    /// <summary>
    /// Invariant text of a Color.
    /// </summary>
    public class InvariantColorConverter : InvariantTypeConverter
    {
        public InvariantColorConverter()
            : base(new System.Windows.Media.ColorConverter())
        {
        }
    }

    /// <summary>
    /// Invariant text of a Matrix.
    /// </summary>
    public class InvariantMatrixConverter : InvariantTypeConverter
    {
        public InvariantMatrixConverter()
            : base(new System.Windows.Media.MatrixConverter())
        {
        }
    }

    /// <summary>
    /// Invariant text of a Matrix3D.
    /// </summary>
    public class InvariantMatrix3DConverter : InvariantTypeConverter
    {
        public InvariantMatrix3DConverter()
            : base(new System.Windows.Media.Media3D.Matrix3DConverter())
        {
        }
    }
}
