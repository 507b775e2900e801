/*
 * Row shape for one mod: an ID key, a title of at most 400 characters with a unique index, the
 * semicolon-joined download links, a detail link and a publish date, all required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WotGoxInstaller.Data
{
    public class ModEntry
    {
        [Key]
        public int ID { get; set; }
        [StringLength(400), Index("TitleIndex", IsUnique = true), Required]
        public string Title { get; set; }
        [Required]
        public string DownloadLink { get; set; }
        [Required]
        public string DetailLink { get; set; }
        [Required]
        public DateTime PubDate { get; set; }
    }
}
