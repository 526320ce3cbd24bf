namespace GARSALIX.Models
{
    // One picture of a product.
    public class PrdImg
    {
        public string PRD_IMG { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_CODE1 { get; set; }
    }
}
