using System.Text.Json.Nodes;
using System.Runtime.Serialization;
using System.Linq;
using Elnebex.Lib.Interfaces;
using Elnebex.Lib.Objects.Functions;

namespace Elnebex.Lib.Data
{
    [DataContract]
    public class ElnebexJob
    {
        [DataMember]
        public AuthTypeEnum AuthType { get; set; }

        [DataMember]
        public Guid UserId { get; set; }

        /// <summary>
        /// The associated job ID
        /// </summary>
        [DataMember]
        public Guid JobId { get; set; }

        /// <summary>
        /// Amount which will be debited when the job is completed.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        /// <summary>
        /// Identifier of the function to run.
        /// </summary>
        [DataMember]
        public string FunctionId { get; set; }

        /// <summary>
        /// Parameters to the processing.
        /// </summary>
        [DataMember]
        public ElnebexValueMap Input { get; set; }

        /// <summary>
        /// Identifier of the pricing plan associated with the user who created
        /// this job.
        /// </summary>
        [DataMember]
        public string Plan { get; set; }

        /// <summary>
        /// This gives a display copy of the input with long values shortened. It throws if Input is
        /// null.
        /// </summary>
        public Dictionary<string, object?> ToTrimmedInput()
        {
            return Input.ToDictionary(i => i.Key, i => Trim(i.Value));
        }

        /// <summary>
        /// Strings are cut to 100 chars plus "...". Byte arrays keep their first 100 bytes. Images
        /// become a size label. Any other value is converted to a string and trimmed, so a null
        /// value throws.
        /// </summary>
        private object? Trim(object? v)
        {
            if (v is string s)
                return s.Length > 100 ? s[..100] + "..." : s;
            if (v is byte[] bytes)
                return bytes.Length > 100
                    ? bytes.Take(100).ToArray()
                    : bytes;
            if (v is IElnebexImage img)
                return $"Image({img.Width} x {img.Height})";
            else
                return Trim(v.ToString());
        }

        /// <summary>
        /// The out value is null whenever false is returned.
        /// </summary>
        public bool TryGetInput(string inputName, out ElnebexValue? value)
        {
            if (Input.TryGetValue(inputName, out var v))
            {
                value = v;
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        public override string ToString()
        {
            return $"ElnebexJob({JobId}: cost={Amount}, function={FunctionId})";
        }

        /// <summary>
        /// The amount of rate-limited rapidapi.com requests which represents
        /// this job.
        /// </summary>
        public long GetRapidApiCreditsCost()
        {
            // Credits are 10000 per unit of Amount, rounded up and taken as positive. An Amount of
            // 0.00012 gives 2, and a negative Amount is charged like a positive one.
            return (long) Math.Ceiling(Math.Abs(Amount) * 10000);
        }
    }

    /// <summary>
    /// Represents an event sent to the client, as opposed to instructing a specific job.
    /// </summary>
    /// <param name="EventSource">The system or service that triggered the message.</param>
    /// <param name="EventId">The event name.</param>
    /// <param name="EventData">The event content.</param>
    public record ClientEventData(
        string EventSource,
        string EventId,
        JsonNode EventData);
}
