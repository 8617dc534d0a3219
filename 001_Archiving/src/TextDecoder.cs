namespace Archiving
{
    public static class TextDecoder
    {
        public static string ConvertStreamToString(Stream stream)
        {
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
