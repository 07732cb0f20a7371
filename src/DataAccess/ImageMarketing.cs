/*
 * Table row for marketing images: two base64 image payloads, each with its width and height, plus
 * a publication date and a full URL.
 */
using SQLite;

namespace DataAccess
{
    class ImageMarketing
    {
        [PrimaryKey, AutoIncrement, Column("_id"), Unique]
        public int id_imagemarketing { get; set; }
        public string base64_1 { get; set; }
        public string base64_2 { get; set; }
        public string DatePublication { get; set; }
        public string UrlComplete { get; set; }
        public double WidthImage1 { get; set; }
        public double HeightImage1 { get; set; }
        public double WidthImage2 { get; set; }
        public double HeightImage2 { get; set; }
    }
}
