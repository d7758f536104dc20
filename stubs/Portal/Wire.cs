// Stand-in for the company portal server: the wire format. The app writes and reads every body
// with DataContractJsonSerializer (DataService.cs), so the portal does the same with the app's own
// TransferModels classes. Certificates travel as JSON nodes (their classes build on the app's models).
using System.Runtime.Serialization.Json;
using System.Text.Json.Nodes;

namespace Portal
{
    public static class Wire
    {
        public static async Task<T> Read<T>(HttpRequest request)
        {
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            body.Position = 0;
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(body);
        }

        public static async Task<JsonObject> ReadNode(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            return JsonNode.Parse(await reader.ReadToEndAsync()) as JsonObject;
        }

        public static string Write<T>(T value)
        {
            using var body = new MemoryStream();
            new DataContractJsonSerializer(typeof(T)).WriteObject(body, value);
            return System.Text.Encoding.UTF8.GetString(body.ToArray());
        }

        public static IResult Json<T>(T value) => Results.Text(Write(value), "application/json");

        public static IResult Node(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

        public static string Str(JsonObject node, string name) =>
            node != null && node[name] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

        public static bool Bool(JsonObject node, string name) =>
            node != null && node[name] is JsonValue v && v.TryGetValue<bool>(out var b) && b;

        public static int Int(JsonObject node, string name) =>
            node != null && node[name] is JsonValue v && v.TryGetValue<int>(out var i) ? i : 0;
    }
}
