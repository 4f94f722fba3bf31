/*
 * Tests RefUtil against Sample, a class mixing public and private properties, a nullable, an enum,
 * public and private fields, overloads and a generic method. Missing members are ignored or read
 * as null, and failed conversions give null rather than an exception. Sample is Serializable
 * because SerializationTests also round-trips it in binary form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Cobweb.CommonUtility.Reflector;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    [Serializable]
    public class Sample
    {
        public int Count { get; set; }
        [Description("the name")]
        public string Name { get; set; }
        public int? Limit { get; set; }
        public DayOfWeek Day { get; set; }
        private string Secret { get; set; }
        public string Tag;
        private int hidden;

        public void Bump() { Count++; }
        public void Add(int value) { Count += value; }
        public string Describe(int value) { return "int " + value; }
        /// <summary>
        /// The two Describe overloads make a by-name lookup without parameter types ambiguous.
        /// </summary>
        public string Describe(string value) { return "string " + value; }
        /// <summary>
        /// Returns the type argument's name, so a call closed over int with 7 gives "Int32 7".
        /// </summary>
        public string TypeOf<T>(T value) { return typeof(T).Name + " " + value; }
    }

    public class ReflectionTests
    {
        [Fact]
        public void MethodsAreInvokedByName()
        {
            Sample sample = new Sample();
            RefUtil.Invoke(sample, "Bump");
            // Count goes from 0 to 1 after Bump, then to 5 after Add(4).
            RefUtil.Invoke(sample, "Add", new object[] { 4 });
            Assert.Equal(5, sample.Count);
            Assert.Equal("string x", RefUtil.InvokeWithReturn(sample, "Describe", new[] { typeof(string) }, new object[] { "x" }));
            Assert.Equal("int 3", RefUtil.InvokeWithReturn(sample, "Describe", new[] { typeof(int) }, new object[] { 3 }));
            // The Type argument closes the generic TypeOf before the call.
            Assert.Equal("Int32 7", RefUtil.InvokeWithReturn(sample, typeof(int), "TypeOf", new object[] { 7 }));
            // Without parameter types the name matches both overloads, and the lookup throws
            // instead of picking one.
            Assert.Throws<System.Reflection.AmbiguousMatchException>(() => RefUtil.InvokeWithReturn(sample, "Describe", new object[] { 3 }));
        }

        [Fact]
        public void PropertiesAndFieldsAreReadAndSetPublicOrNot()
        {
            Sample sample = new Sample();
            // The string "12" is converted to the property's int type.
            RefUtil.SetPropertyValue(sample, "Count", "12");
            RefUtil.SetPropertyValue(sample, "Secret", "s");
            // An unknown property is ignored without throwing and reads back as null.
            RefUtil.SetPropertyValue(sample, "Missing", "x");
            RefUtil.SetFieldValue(sample, "Tag", "t");
            RefUtil.SetFieldValue(sample, "hidden", 9);
            Assert.Equal(12, RefUtil.GetPropertyValue(sample, "Count"));
            Assert.Equal("s", RefUtil.GetPropertyValue(sample, "Secret"));
            Assert.Null(RefUtil.GetPropertyValue(sample, "Missing"));
            Assert.Equal("t", RefUtil.GetFieldValue(sample, "Tag"));
            Assert.Equal(9, RefUtil.GetFieldValue(sample, "hidden"));
            Assert.Equal(typeof(string), RefUtil.PropertyType(sample, "Secret"));
        }

        [Fact]
        public void CopyAndChangeType()
        {
            // Only names present on both sides are copied; Other has no match on Sample and is
            // skipped.
            Sample copy = RefUtil.Copy<Sample>(new { Count = 3, Name = "n", Other = 1 });
            Assert.Equal(3, copy.Count);
            Assert.Equal("n", copy.Name);
            Assert.Equal(5, RefUtil.ChangeType("5", typeof(int?)));
            Assert.Equal(DayOfWeek.Monday, RefUtil.ChangeType(1, typeof(DayOfWeek)));
            // Unconvertible input and null both give null, even for a non-nullable target.
            Assert.Null(RefUtil.ChangeType("x", typeof(int)));
            Assert.Null(RefUtil.ChangeType("x", typeof(int?)));
            Assert.Null(RefUtil.ChangeType(null, typeof(int)));
        }

        [Fact]
        public void DataRowsBecomeObjectsAndBack()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Count", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Tag", typeof(string));
            table.Rows.Add(2, "first", "a");
            // This row's nulls become 0 for the int property and an empty string for the string
            // one.
            table.Rows.Add(DBNull.Value, DBNull.Value, "b");

            List<Sample> samples = RefUtil.TransformObjectsList<Sample>(table);
            Assert.Equal(2, samples.Count);
            Assert.Equal(2, samples[0].Count);
            Assert.Equal("first", samples[0].Name);
            Assert.Equal(0, samples[1].Count);
            Assert.Equal("", samples[1].Name);
            Assert.Empty(RefUtil.TransformObjectsList<Sample>(null));

            // The public field Tag fills its column just as the properties do.
            DataRow row = RefUtil.TransformDataRow(table.NewRow(), new Sample { Count = 8, Name = "new", Tag = "t" });
            Assert.Equal(8, row["Count"]);
            Assert.Equal("new", row["Name"]);
            Assert.Equal("t", row["Tag"]);
        }

        [Fact]
        public void CustomAttributesAreFoundByMemberAndType()
        {
            DescriptionAttribute attribute = (DescriptionAttribute)RefUtil.GetCustomAttributes(typeof(Sample), "Name", typeof(DescriptionAttribute));
            Assert.Equal("the name", attribute.Description);
            // The result is null both when the member lacks the attribute and when no member has
            // that name.
            Assert.Null(RefUtil.GetCustomAttributes(typeof(Sample), "Count", typeof(DescriptionAttribute)));
            Assert.Null(RefUtil.GetCustomAttributes(typeof(Sample), "Missing", typeof(DescriptionAttribute)));
        }
    }
}
