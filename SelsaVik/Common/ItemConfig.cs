/*
 * Holds one content item's settings as JsonConvert reads them from the content configuration JSON,
 * where ContentConfigurationRoot.Items carries an array of them; it has no logic.
 */
namespace SelsaVik.Common
{
    public class ItemConfig
    {
        public string Name { get; set; }

        public int AccessLevel { get; set; }

        public int Cost { get; set; }

        public string ImageUrl { get; set; }

        public string ContentUrl { get; set; }

        public long ContentSize { get; set; }

        public string Groups { get; set; }

        public string[] BackgroundMusics { get; set; }

        public string[] BackgroundImages { get; set; }

        public bool IsFavorite { get; set; }
    }
}
