// Stand-in for the LitJson build the game was written against, where JsonData's GetBoolean and
// GetString are public: in LitJson 0.19.0 they are explicit IJsonWrapper members, so these
// extensions make the calls reach them.
namespace LitJson
{
    public static class JsonDataExtensions
    {
        public static bool GetBoolean(this JsonData d) => (bool)d;
        public static string GetString(this JsonData d) => (string)d;
    }
}
