/*
 * One flat row type reused for categories, sub-categories and menu entries, so a given list may
 * leave some fields unset.
 */
namespace GARSALIX.Models
{
    // A category, sub-category or menu row.
    public class Tables
    {
        public int CCODE { get; set; }
        public string NAME { get; set; }
        public string PRD_IMAGE { get; set; }
        public string CATEGORY { get; set; }
        public int CNT { get; set; }
        public int ORD { get; set; }
    }
}
