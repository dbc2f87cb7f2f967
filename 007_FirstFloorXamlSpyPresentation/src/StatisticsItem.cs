namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// A counted quantity of a node's statistics.
    /// </summary>
    public class StatisticsItem
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public int Quantity { get; set; }
    }
}
