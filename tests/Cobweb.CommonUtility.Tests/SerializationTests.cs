/*
 * Round-trips Sample several ways: through SerializeHelper in binary and XML via files and
 * strings, through JsonHelper with and without the class-name envelope, and through WSResponse's
 * XML text. Reading a missing file or malformed XML must return null rather than throw.
 */
using System;
using System.IO;
using Cobweb.CommonUtility.Network;
using Cobweb.CommonUtility.Serializers;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    public class SerializationTests
    {
        [Fact]
        public void SerializeHelperRoundTripsThroughFilesAndStrings()
        {
            Sample sample = new Sample { Count = 4, Name = "n", Day = DayOfWeek.Friday, Tag = "t" };
            foreach (SerializeType type in new[] { SerializeType.Binary, SerializeType.Xml })
            {
                string file = Path.GetTempFileName();
                Assert.True(SerializeHelper<Sample>.Serialize(sample, file, type));
                Sample back = SerializeHelper<Sample>.Deserialize(file, type);
                Assert.Equal(4, back.Count);
                // Tag is a public field, so this checks that fields survive both formats as well
                // as properties.
                Assert.Equal("t", back.Tag);
                File.Delete(file);
                // The file was just deleted, so Deserialize must report it with null.
                Assert.Null(SerializeHelper<Sample>.Deserialize(file, type));
            }
            Sample fromString = SerializeHelper<Sample>.DeserializeWithXML(SerializeHelper<Sample>.SerializeToXml(sample));
            Assert.Equal("n", fromString.Name);
            Assert.Equal(DayOfWeek.Friday, fromString.Day);
            Assert.Equal("t", fromString.Tag);
            Assert.Null(SerializeHelper<Sample>.DeserializeWithXML("<not xml"));
            // XML deserialization rebuilds Pair through its parameterless constructor, and Left
            // comes back as 3.
            Assert.Equal(3, SerializeHelper<Pair>.DeserializeWithXML(SerializeHelper<Pair>.SerializeToXml(new Pair(3))).Left);
        }

        /// <summary>
        /// Its first public constructor takes a parameter.
        /// </summary>
        public class Pair
        {
            public Pair(int left) { Left = left; }
            public Pair() { }
            public int Left { get; set; }
        }

        [Fact]
        public void JsonHelperRoundTripsAndWrapsTheClassName()
        {
            string json = JsonHelper.SerializeObject(new Sample { Count = 2, Name = "n" });
            Assert.Equal(2, JsonHelper.DeserializeObject<Sample>(json).Count);
            Assert.Equal("n", ((Sample)JsonHelper.DeserializeObject(typeof(Sample), json)).Name);
            // Null serializes to empty text, and empty text deserializes to a default instance
            // rather than null.
            Assert.Equal("", JsonHelper.SerializeObject(null));
            Assert.NotNull(JsonHelper.DeserializeObject<Sample>(""));

            // The envelope carries the full type name and the object's JSON in Content, which is
            // parsed again on its own.
            TransportObject envelope = JsonHelper.DeserializeObject<TransportObject>(JsonHelper.SerializeObject_ClassReflect(new Sample { Count = 6 }));
            Assert.Equal(typeof(Sample).FullName, envelope.ClassName);
            Assert.Equal(6, JsonHelper.DeserializeObject<Sample>(envelope.Content.ToString()).Count);
        }

        [Fact]
        public void WSResponseRoundTripsThroughXml()
        {
            WSResponse<Sample> response = new WSResponse<Sample> { Response = new Sample { Count = 1 } };
            response.ResponseCollection.Add(new Sample { Name = "a" });
            response.ResponseCollection.Add(new Sample { Name = "b" });

            WSResponse<Sample> back = WSResponse<Sample>.ToObject(response.ToString());
            Assert.Equal(1, back.Response.Count);
            // ConvertAll keeps order, so the collection must come back as a then b.
            Assert.Equal(new[] { "a", "b" }, back.ResponseCollection.ConvertAll(s => s.Name));
        }
    }
}
