using System;
using System.ComponentModel;
using System.Linq;
using FirstFloor.XamlSpy.ComponentModel;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// A property collection as the property grid reads it: through TypeDescriptor, with the
    /// attributes the grid asks for (CustomPropertyGrid's Browsable(true) and its search text).
    /// </summary>
    public class PropertyGridTests
    {
        private static PropertyDescriptorCollection Read(PropertyCollection collection, string filter)
        {
            return TypeDescriptor.GetProperties(collection, new Attribute[] { new BrowsableAttribute(true), new PropertyFilterAttribute(filter) });
        }

        private static string[] DisplayNames(PropertyDescriptorCollection rows)
        {
            return Enumerable.Cast<PropertyDescriptor>(rows).Select(p => p.DisplayName).ToArray();
        }

        [Fact]
        public void TheGridListsEditsAndResetsTheRowsOfACollection()
        {
            var width = PropertyDefinition.Create("Width", category: "Layout", description: "The width.", defaultValue: "Auto");
            var row = PropertyDefinition.Create("Grid.Row");
            var wait = PropertyDefinition.Create("__WaitAnimation", readOnly: true, isBrowsable: false);
            var collection = new PropertyCollection("Button");
            collection.AddProperty(PropertyCollection.NameProperty, "ok");
            collection.AddProperty(width, "10", PropertyValueSource.Local, null);
            collection.AddProperty(row, "1");
            collection.AddProperty(wait, null);
            collection.AddProperty(PropertyDefinition.Create("Tag"), new PropertyCollection("Nested"));

            Assert.Equal(new[] { "Name", "Width", "Grid.Row", "Tag" }, DisplayNames(Read(collection, null)));
            Assert.IsType<ExpandableObjectConverter>(Read(collection, "tag")[0].Converter);
            var descriptor = Enumerable.Cast<PropertyDescriptor>(Read(collection, "WID")).Single();
            Assert.Equal("Layout", descriptor.Category);
            Assert.Equal("The width.", descriptor.Description);
            Assert.Equal("10", descriptor.GetValue(collection));
            Assert.True(descriptor.ShouldSerializeValue(collection));

            string changed = null;
            collection.PropertyChanged += (sender, e) => changed = e.PropertyName;
            descriptor.SetValue(collection, "20");
            Assert.Equal("Width", changed);
            Assert.Equal("20", collection.GetPropertyValue(width).Value);
            descriptor.ResetValue(collection);
            Assert.Equal("Auto", collection.GetPropertyValue(width).Value);
            Assert.False(descriptor.CanResetValue(collection));

            // the owner's filter hides attached properties; a read-only collection can't be edited
            collection.PropertyFilter = new WithoutAttached();
            collection.IsReadOnly = true;
            var rows = Read(collection, null);
            Assert.Null(rows.Find("Grid.Row", false));
            Assert.True(rows.Find("Width", false).IsReadOnly);
        }

        private sealed class WithoutAttached : IPropertyFilter
        {
            public bool IsVisible(PropertyDefinition property, PropertyCollection owner)
            {
                return !property.IsAttachedProperty;
            }
        }
    }
}
