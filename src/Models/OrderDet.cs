/*
 * Plain settable properties with no logic. One shape serves cart lines, orders, dispatches and
 * their lines, so a given row leaves the fields it does not use at their defaults: null strings
 * and zero numbers.
 */
namespace GARSALIX.Models
{
    // A cart line, an order or dispatch, or one of their lines.
    public class OrderDet
    {
        public decimal ORDNO { get; set; }
        public string BILLNO { get; set; }
        public string BILLDATE { get; set; }
        public string USERNAME { get; set; }
        public string PAR_NAME { get; set; }
        public string COMMENT { get; set; }
        public int SER_NO { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_NAME { get; set; }
        public string PRD_UNIT { get; set; }
        /// <summary>
        /// QTY, BOX and QUANTITY are separate decimals; nothing here keeps them consistent, so
        /// whoever fills a row must set each one.
        /// </summary>
        public decimal QTY { get; set; }
        public decimal BOX { get; set; }
        public decimal QUANTITY { get; set; }
        public decimal RATE { get; set; }
        public decimal AMOUNT { get; set; }
        public int MOQ { get; set; }
        public string REMARKS { get; set; }
        public string STATUS { get; set; }
        public string IMAGENAME { get; set; }
        public int PRDSTATUS { get; set; }
        public string OF1 { get; set; }
        public string OF2 { get; set; }
        public string LRNO { get; set; }
        public string DISPATCHDET { get; set; }
    }
}
