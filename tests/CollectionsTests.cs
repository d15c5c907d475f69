/*
 * Tests the Dradetro.Collections conversion wrappers, which show a list of one element type as a
 * collection or list of another. Each test builds a List<string> source, wraps it as
 * ConvertCollection<object, string> or ConvertList<object, string>, works through the wrapper and
 * then checks the source itself. The asserts show that changes reach the source and are not made
 * on a copy. They also show that the second constructor argument true refuses every change, and
 * that an element which is not a string is refused with an InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.Collections;
using Xunit;

namespace Program.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void ConvertCollection_shows_and_changes_the_source_element_by_element()
        {
            var source = new List<string> { "a", "b" };
            // Going by the asserts, the first type argument is the element type seen through the
            // wrapper and the second is the source's element type.
            var converted = new ConvertCollection<object, string>(source);

            converted.Add("c");
            Assert.True(converted.Remove("a"));

            Assert.Equal(new[] { "b", "c" }, source);
            Assert.Equal(new object[] { "b", "c" }, converted.ToArray());
            Assert.True(converted.Contains("c"));
            Assert.Equal(2, converted.Count);
        }

        [Fact]
        public void ConvertList_reads_and_writes_the_source_by_index()
        {
            var source = new List<string> { "x", "y", "z" };
            var converted = new ConvertList<object, string>(source);

            converted[0] = "w";
            converted.Insert(1, "v");
            // After the set and the insert the source reads w, v, y, z, so index 3 removes z and
            // leaves w, v, y.
            converted.RemoveAt(3);

            Assert.Equal(new[] { "w", "v", "y" }, source);
            Assert.Equal("y", converted[2]);
            Assert.Equal(1, converted.IndexOf("v"));
        }

        [Fact]
        public void Read_only_conversion_refuses_changes_and_leaves_the_source_alone()
        {
            var source = new List<string> { "a" };
            var converted = new ConvertCollection<object, string>(source, true);

            Assert.True(converted.IsReadOnly);
            Assert.ThrowsAny<Exception>(() => converted.Add("b"));
            Assert.ThrowsAny<Exception>(() => converted.Clear());
            Assert.Equal(new[] { "a" }, source);

            var list = new ConvertList<object, string>(source, true);
            Assert.ThrowsAny<Exception>(() => list.Insert(0, "b"));
            Assert.ThrowsAny<Exception>(() => list.RemoveAt(0));
            Assert.ThrowsAny<Exception>(() => list[0] = "b");
            Assert.Equal(new[] { "a" }, source);
        }

        [Fact]
        public void Adding_an_element_of_another_type_throws_InvalidCastException()
        {
            var converted = new ConvertCollection<object, string>(new List<string>());

            // 42 is an int and cannot be cast to the source's string element type; Assert.Throws
            // needs that exact exception type, not a subclass or any other exception.
            Assert.Throws<InvalidCastException>(() => converted.Add(42));
        }
    }
}
