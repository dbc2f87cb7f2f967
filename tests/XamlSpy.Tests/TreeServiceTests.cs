using System;
using System.Collections.Generic;
using System.Linq;
using FirstFloor.XamlSpy.Services.Tree;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    public class TreeServiceTests
    {
        private class Node
        {
            public Node(string kind, string key, params Node[] children)
            {
                Kind = kind;
                Key = key;
                Children = new List<Node>();
                foreach (var child in children)
                    Add(child);
            }

            public string Kind { get; private set; }
            public string Key { get; private set; }
            public Node Parent { get; private set; }
            public List<Node> Children { get; private set; }

            public void Add(Node child)
            {
                child.Parent = this;
                Children.Add(child);
            }
        }

        /// <summary>
        /// A tree of plain objects; display names are the node kinds, as a visual tree's are type names.
        /// </summary>
        private class PlainTreeService : TreeService<Node>
        {
            private readonly Node root;

            public PlainTreeService(Node root)
            {
                this.root = root;
            }

            public override IEnumerable<Node> GetRootObjects() { return new[] { root }; }
            public override Node GetParent(Node o) { return o.Parent; }
            public override IEnumerable<Node> GetChildren(Node o) { return o.Children; }
            public override string GetKey(Node o) { return o.Key; }
            public override Node GetObject(string key) { return this.GetDescendantsAndSelf(root).FirstOrDefault(n => n.Key == key); }
            public override string GetDisplayName(Node o) { return o.Kind; }

            // the base serializes type definitions, which need WPF
            public override _TreeObject Serialize(Node o)
            {
                return new _TreeObject { Id = new _ObjectIdentifier { Scheme = Name, Key = o.Key }, DisplayName = o.Kind };
            }
        }

        private static readonly PlainTreeService Service = new PlainTreeService(
            new Node("Window", "w",
                new Node("Grid", "g",
                    new Node("Button", "b1"),
                    new Node("TextBlock", "t"),
                    new Node("Button", "b2",
                        new Node("Border", "bd"))),
                new Node("Popup", "p",
                    new Node("Button", "b3"))));

        [Theory]
        [InlineData("/Window/Grid/Button", "b1 b2")]
        [InlineData("/Window/Grid/Button[2]", "b2")]
        [InlineData("//Button", "b1 b2 b3")]
        [InlineData("//Button/..", "g p")]
        [InlineData("/Window/*/Button[1]", "b1 b3")]
        [InlineData("//Border/ancestor::Grid", "g")]
        [InlineData("//TextBlock/following-sibling::*", "b2")]
        [InlineData("//Button[Border]", "b2")]
        [InlineData("/Grid", "")]
        public void XPathSelectsObjectsByDisplayName(string expression, string keys)
        {
            var selected = Service.XPathSelectObjects(expression).Select(n => n.Key);
            Assert.Equal(keys, string.Join(" ", selected));
        }

        [Fact]
        public void XPathStartsFromTheGivenObjectAndTravelsSerialized()
        {
            var grid = Service.GetObject("g");
            Assert.Equal("b2", Service.XPathSelectObject("Button[2]", grid).Key);
            Assert.Null(Service.XPathSelectObject("Popup", grid));

            var page = Service.XPathSelectSerializedObjects("//Button", null, 1, 2);
            Assert.Equal(3, page.TotalCount);
            Assert.Equal("b3", Assert.Single(page.Items).Id.Key);
            Assert.Throws<ArgumentException>(() => Service.XPathSelectSerializedObject("Button", "missing"));
        }

        [Fact]
        public void XPathRejectsAxesThatTreesDoNotHave()
        {
            Assert.Throws<NotSupportedException>(() => Service.XPathSelectObjects("/Window/namespace::x").ToList());
        }
    

        [Fact]
        public void TreeChangesSinceTheLastScanAreRaised()
        {
            var grid = new Node("Grid", "g", new Node("Button", "b1"), new Node("Border", "bd", new Node("TextBlock", "t")));
            var service = new PlainTreeService(new Node("Window", "w", grid));
            var raised = new List<_TreeChange[]>();
            service.Changed += (sender, e) => raised.Add(e.Changes);

            service.ScanForChanges();
            Assert.Empty(raised);

            grid.Children.RemoveAt(1);
            grid.Add(new Node("ListBox", "l", new Node("ListBoxItem", "i")));
            service.ScanForChanges();

            var changes = Assert.Single(raised);
            Assert.Equal(2, changes.Length);
            Assert.Equal(TreeChangeType.Remove, changes[0].Type);
            Assert.Equal("bd", changes[0].Key);
            Assert.Equal(2, changes[0].AffectedCount);
            Assert.Equal(new[] { "g", "w" }, changes[0].AncestorKeys);
            Assert.Equal(TreeChangeType.Add, changes[1].Type);
            Assert.Equal(1, changes[1].NewIndex);
            Assert.Equal(2, changes[1].AffectedCount);
            Assert.Equal("ListBox", changes[1].NewObject.DisplayName);

            service.ScanForChanges();
            Assert.Single(raised);
        }
    }
}
