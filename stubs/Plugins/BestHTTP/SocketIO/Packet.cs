// Replacement for BestHTTP's Socket.IO packet (BestHTTP.SocketIO.Packet), over the NuGet package SocketIOClient 3.0.6: a received
// event, its payload kept as the JSON text of each argument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using SocketIOClient;

namespace BestHTTP.SocketIO
{
    public sealed class Packet
    {
        private readonly string[] _args;

        internal Packet(string eventName, string[] args)
        {
            EventName = eventName;
            _args = args ?? new string[0];
        }

        internal string EventName { get; }

        // The payload without the event name: the arguments' JSON texts, comma separated; removeArrayMarks drops the
        // surrounding [ ] of the payload array, so an event with one argument gives that argument's JSON text.
        public string RemoveEventName(bool removeArrayMarks)
        {
            var joined = string.Join(",", _args);
            return removeArrayMarks ? joined : "[" + joined + "]";
        }

        // The arguments decoded as BestHTTP's Json decoder does: objects as Dictionary<string, object>, arrays as
        // List<object>, numbers as double, and strings, booleans and null as themselves.
        internal object[] DecodeArgs()
        {
            var result = new object[_args.Length];
            for (var i = 0; i < _args.Length; i++)
            {
                using (var doc = JsonDocument.Parse(_args[i]))
                {
                    result[i] = Decode(doc.RootElement);
                }
            }
            return result;
        }

        private static object Decode(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject())
                    {
                        obj[property.Name] = Decode(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray())
                    {
                        list.Add(Decode(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        // Each argument's JSON text; a binary attachment's placeholder is given as the attachment in base64, as BestHTTP's
        // Packet.ReconstructAttachmentAsBase64 gives it.
        internal static string[] ArgumentTexts(SocketIOResponse response)
        {
            var attachments = response.InComingBytes;
            var texts = new string[response.Count];
            for (var i = 0; i < texts.Length; i++)
            {
                var element = response.GetValue(i);
                if (attachments == null || attachments.Count == 0)
                {
                    texts[i] = element.GetRawText();
                    continue;
                }
                using (var stream = new MemoryStream())
                {
                    using (var writer = new Utf8JsonWriter(stream, WriterOptions))
                    {
                        WriteWithAttachments(element, attachments, writer);
                    }
                    texts[i] = Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            return texts;
        }

        private static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private static void WriteWithAttachments(JsonElement element, List<byte[]> attachments, Utf8JsonWriter writer)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonElement placeholder, num;
                    if (element.TryGetProperty("_placeholder", out placeholder) && placeholder.ValueKind == JsonValueKind.True
                        && element.TryGetProperty("num", out num) && num.ValueKind == JsonValueKind.Number
                        && num.GetInt32() >= 0 && num.GetInt32() < attachments.Count)
                    {
                        writer.WriteStringValue(Convert.ToBase64String(attachments[num.GetInt32()]));
                        return;
                    }
                    writer.WriteStartObject();
                    foreach (var property in element.EnumerateObject())
                    {
                        writer.WritePropertyName(property.Name);
                        WriteWithAttachments(property.Value, attachments, writer);
                    }
                    writer.WriteEndObject();
                    return;
                case JsonValueKind.Array:
                    writer.WriteStartArray();
                    foreach (var item in element.EnumerateArray())
                    {
                        WriteWithAttachments(item, attachments, writer);
                    }
                    writer.WriteEndArray();
                    return;
                default:
                    element.WriteTo(writer);
                    return;
            }
        }
    }
}
