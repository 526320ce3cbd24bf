/*
 * Product data for lists and the detail page, plus a grouping type that puts products under a
 * heading.
 */
using System.Collections.Generic;

namespace GARSALIX.Models
{
    public class ProductDet
    {
        public string PRD_CODE { get; set; }
        public string PRD_NAME { get; set; }
        public string PRD_UNIT { get; set; }
        public string PRD_DESC { get; set; }
        public string CATEGORY { get; set; }
        public string SUBCATG { get; set; }
        public string IMG { get; set; }
        public string IMG1 { get; set; }
        public string IMG2 { get; set; }
        public string IMG3 { get; set; }
        public string TIMG { get; set; }
        public string BACKCOLOR { get; set; }
        public int IMGYESNO1 { get; set; }
        public int IMGYESNO2 { get; set; }
        public int IMGYESNO3 { get; set; }
        /// <summary>
        /// BOX and MOQ are int here, while BOX is decimal on OrderDet, so copying BOX across widens
        /// without loss.
        /// </summary>
        public int BOX { get; set; }
        public int MOQ { get; set; }
        public decimal RATE { get; set; }
        public decimal MRP { get; set; }
        public decimal GSTTAX { get; set; }
        public List<PrdImg> PIMG { get; set; }
    }

    // A heading and its products, for a grouped list.
    public class ProductDetGrp : List<ProductDet>
    {
        public string Heading { get; set; }
        /// <summary>
        /// detail returns the group itself, not a copy, so adding to or clearing detail changes the
        /// group's own items.
        /// </summary>
        public List<ProductDet> detail => this;
    }
}
