using System.Linq;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Presentation.Sensors;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The explorer's tree rules (007) that run without WPF: children loaded on expand (none for a node
    /// without the Nodes capability), the back and forward history of the scope, the members of the
    /// selected node and their edits.
    /// </summary>
    public class PresentationTests
    {
        private class MembersNode : ContainerNode
        {
            public int Loads;

            public MembersNode()
                : base(null, "members", new Node[0])
            {
            }

            protected override MemberDictionary LoadMembers()
            {
                Loads++;
                var members = base.LoadMembers();
                members.SetValue(MemberDefinition.Create("Width", null, "Layout"), 10.0);
                members.SetValue(MemberDefinition.Create("Name", "Element Name", "Common"), "button");
                members.SetValue(MemberDefinition.Create("Height", null, "Layout"), 20.0);
                members.SetValue(MemberDefinition.Create("Version", null, "Common", null, true), "1.0");
                return members;
            }
        }

        private class FailingNode : ContainerNode
        {
            public FailingNode()
                : base(null, "failing", new Node[0])
            {
            }

            protected override System.Collections.Generic.IEnumerable<Node> LoadNodes()
            {
                throw new System.InvalidOperationException("app closed");
            }
        }

        // the explorer (a TreeViewModel) can't be loaded without PresentationCore: the nodes here
        // have no owner
        private static ContainerNode Folder(string name, params Node[] nodes)
        {
            return new ContainerNode(null, name, nodes);
        }

        [Fact]
        public void ExpandingANodeLoadsItsChildrenOnceWithALoadingTextBefore()
        {
            var child = Folder("child");
            var root = Folder("root", child);

            Assert.Null(root.GetNodes());
            Assert.Equal(new[] { "Loading..." }, root.Nodes.Select(n => n.DisplayName));

            root.IsExpanded = true;
            Assert.Equal(new Node[] { child }, root.GetNodes());
            Assert.Same(root, child.Parent);
            Assert.Equal(1, child.Depth);

            var added = Folder("added");
            root.InsertNodeAfter(added, null);
            root.MoveNodeAfter(added, child);
            Assert.Equal(new[] { "child", "added" }, root.Nodes.Select(n => n.DisplayName));
            Assert.Equal(new Node[] { child }, added.NodesBeforeSelf());

            root.RefreshNodes();
            Assert.Equal(new Node[] { child }, root.GetNodes());
            Assert.Null(added.Parent);

            var failing = new FailingNode { IsExpanded = true };
            Assert.Equal(new[] { "app closed" }, failing.GetNodes().Select(n => n.DisplayName));
            Assert.False(failing.GetNodes().Single().HasNodes);
        }

        [Fact]
        public void ANodeWithoutTheNodesCapabilityHasNoChildren()
        {
            // a sensor is a leaf: its capabilities leave Nodes out
            var sensor = new SensorNode(null, new AccelerometerReadingInfo());
            Assert.False(sensor.HasNodes);
            Assert.Empty(sensor.Nodes);
        }

        [Fact]
        public void ScopeHistoryGoesBackAndForwardAndDropsTheForwardPartOnANewScope()
        {
            var a = Folder("a");
            var b = Folder("b");
            var journal = new NodeJournal();
            Node node;

            // the explorer starts its history at the unscoped view (null)
            journal.Add(null);
            Assert.False(journal.CanGoBack());
            journal.Add(a);
            Assert.True(journal.TryGoBack(out node));
            Assert.Null(node);
            Assert.True(journal.TryGoForward(out node));
            Assert.Same(a, node);
            Assert.False(journal.TryGoForward(out node));

            journal.TryGoBack(out node);
            journal.Add(b);
            Assert.False(journal.CanGoForward());
            Assert.True(journal.TryGoBack(out node));
            Assert.Null(node);
            Assert.False(journal.CanGoBack());
        }

        [Fact]
        public void MembersAreFilteredSortedAndEditedThroughTheDictionary()
        {
            var node = new MembersNode();
            var members = new MembersViewModel { Node = node };

            Assert.Equal(new[] { "Element Name", "Version", "Height", "Width" }, members.Members.Select(m => m.DisplayName));
            members.IsAlphabetical = true;
            Assert.Equal(new[] { "Element Name", "Height", "Version", "Width" }, members.Members.Select(m => m.DisplayName));
            members.Filter = "NAME";
            Assert.Equal(new[] { "Name" }, members.Members.Select(m => m.Name));
            members.Filter = "h";
            Assert.Equal(new[] { "Height", "Width" }, members.Members.Select(m => m.Name));

            var width = members.Members.Single(m => m.Name == "Width");
            Assert.False(width.IsReadOnly);
            width.Value = 30.0;
            Assert.Equal(30.0, width.Value);
            Assert.Equal(30.0, node.GetMembers()["Width"].Value);

            node.Refresh(NodeCapabilities.Properties);
            Assert.Equal(2, node.Loads);
            Assert.Equal(10.0, members.Members.Single(m => m.Name == "Width").Value);
        }

        [Fact]
        public void StatisticsEndWithABoldTotal()
        {
            var statistics = new StatisticsViewModel(new[]
            {
                new StatisticsItem { Name = "Buttons", Quantity = 3 },
                new StatisticsItem { Name = "Grids", Quantity = 4 },
            });

            var total = statistics.Items.Last();
            Assert.Equal(3, statistics.Items.Length);
            Assert.Equal(7, total.Quantity);
            Assert.True(total.IsBold);
            Assert.Null(new StatisticsViewModel((System.Collections.Generic.IEnumerable<StatisticsItem>)null).Items);
        }
    }
}
