/*
 * Checks the socket object monitor's text filter and its descriptions on one fixed tree of
 * reflection objects. Parse turns filter text into an expression whose Execute tests the tree. The
 * expression supports == and != comparisons, and(...), or(...), and list.any(...), which passes
 * when some item of the list passes. The description test unchecks a list, calls
 * RefreshDescription, and reads back the Description text it writes on each object.
 */
using System.Collections.Generic;
using System.IO;
using DrameNix.Common.SocketObjectMonitor;
using Xunit;

namespace DrameNix.Tests.SocketObjectMonitor
{
    public class ReflectionFilterTests
    {
        private static IReflectionObject Obj(params IReflectionProperty[] properties) => new BindableReflectionObject(properties);

        private static IReflectionProperty Value(string name, string value) => new ReflectionValueProperty(name, value);

        // A socket object as the monitor shows it: its state and a list of calls.
        private static readonly IReflectionObject SocketObject = Obj(
            Value("State", "on"),
            new BindableReflectionObjectEnumerableProperty("Calls", new List<IReflectionObject>
            {
                Obj(Value("Id", "5"), Value("Mic", "on")),
                Obj(Value("Id", "7"), Value("Mic", "muted")),
            }));

        /// <summary>
        /// Example: calls.any(and(id!=5,mic==muted)) passes on the item with Id 7 and Mic muted.
        /// With id==5 no single item has both values, since Id 5 has Mic on. missing!=x fails even
        /// though an absent property is not equal to x.
        /// </summary>
        [Theory]
        [InlineData("", true)]                                   // no filter: everything shows
        [InlineData("state==on", true)]                          // names match without case
        [InlineData("state==ON", false)]                         // values match with case
        [InlineData("state!=off", true)]
        [InlineData("missing!=x", false)]                        // a missing property never matches
        [InlineData("calls.any(and(id!=5,mic==muted))", true)]
        [InlineData("calls.any(and(id==5,mic==muted))", false)]
        [InlineData("or(state==off,calls.any(id==7))", true)]
        [InlineData("or(state==off,calls.any(id==8))", false)]
        public void FilterTextSelectsObjects(string filter, bool shown)
        {
            Assert.Equal(shown, filter.Parse().Execute(SocketObject));
        }

        [Fact]
        public void FilterTextOfNoKnownFormIsRefused()
        {
            // A single = is neither == nor !=, so Parse throws InvalidDataException instead of
            // returning a filter.
            Assert.Throws<InvalidDataException>(() => "state=on".Parse());
        }

        [Fact]
        public void DescriptionShowsTheCheckedValuesAndListSizes()
        {
            IBindableReflectionObjectDecriptor descriptor = new BindableReflectionObjectDecriptor("SocketObject", new IBindableReflectionObjectDecriptor[]
            {
                new BindableReflectionObjectDecriptor("State"),
                new BindableReflectionObjectDecriptor("Calls", new[] { new BindableReflectionObjectDecriptor("Id") }),
            });
            // Children[1] is Calls, in the order the descriptor array lists them.
            descriptor.Children[1].IsChecked = false;   // a list is still walked when unchecked
            descriptor.RefreshDescription(SocketObject);

            // Each shown value ends with a space, and the unchecked Calls adds nothing to the
            // root's text.
            Assert.Equal("State: on ", ((IBindableReflectionItem)SocketObject).Description);
            var calls = (BindableReflectionObjectEnumerableProperty)SocketObject.Properties[1];
            Assert.Equal("Calls [2]", calls.Description);
            // Items are numbered from zero, so the second call is item[1], and only its Id, the
            // one child descriptor, is shown.
            Assert.Equal("item[1]: Id: 7 ", ((BindableReflectionObject)((IList<IReflectionObject>)calls.Value)[1]).Description);
        }
    }
}
