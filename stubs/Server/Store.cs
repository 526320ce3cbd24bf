// Stand-in for the trading company's web server, which can't be had: its data (the company and the
// catalogue, read from company-data.json) and its state (devices, OTPs, carts, orders, feedback),
// kept in memory for the life of the process, so that a stop and a new start keep them.
using System.Text.Json;

namespace Server;

public sealed class Company
{
    public string COMPNAME = "", CONTACT = "", TELNO1 = "", EMAIL = "", CALLNO = "", SMSNO = "", SHAREMSG = "", TRANSPORTER = "";
}

public sealed class TextPage
{
    public string SUBJECT = "", MSG = "";
}

/// <summary>A category, or a sub-category (then CATG is its category's CCODE).</summary>
public sealed class Group
{
    public int CCODE, CATG;
    public string CATEGORY = "", PRD_IMAGE = "";
}

/// <summary>A product with every field of the app's ProductDet; CATEGORY and SUBCATG are names.</summary>
public sealed class Product
{
    public string PRD_CODE = "", PRD_NAME = "", PRD_UNIT = "", PRD_DESC = "", CATEGORY = "", SUBCATG = "";
    public string IMG = "", IMG1 = "", IMG2 = "", IMG3 = "", TIMG = "", BACKCOLOR = "";
    public int IMGYESNO1, IMGYESNO2, IMGYESNO3, BOX, MOQ;
    public decimal RATE, MRP, GSTTAX;
}

public sealed class CompanyData
{
    public Company Company = new();
    public TextPage AboutUs = new(), Terms = new();
    public List<Group> Categories = new(), SubCategories = new();
    public List<Product> Products = new();

    public Group? Category(int code) => Categories.Find(c => c.CCODE == code);
    public IEnumerable<Product> InCategory(Group c) => Products.Where(p => p.CATEGORY == c.CATEGORY);
    public IEnumerable<Product> InSubCategory(Group s) =>
        Products.Where(p => p.SUBCATG == s.CATEGORY && p.CATEGORY == Category(s.CATG)?.CATEGORY);
    public Product? Find(string code) => Products.Find(p => p.PRD_CODE.Equals(code, StringComparison.OrdinalIgnoreCase));
}

public sealed class Otp
{
    public string Code = "", Mobno = "";
    public DateTime Expires;
    public bool MobVerify; // made to verify a new mobile number (ChangeProfile), not a registration
}

public sealed class Device
{
    public string Unid = "", Username = "", Mobno = "", Compname = "", Regid = "", Apnsid = "";
    public DateTime Dob;
    public bool Guest, Verified;
    public Otp? Otp;
    public HashSet<string> VerifiedNumbers = new();
    public List<CartLine> Cart = new();
    public bool Approved => Verified && !Guest;
}

/// <summary>A cart line; it becomes an order line when the order is confirmed.</summary>
public sealed class CartLine
{
    public int BillNo, Qty; // Qty: cartons
    public DateTime Date;
    public Product Product = new(); // the catalogue entry as it was when the line was made
    public string Remarks = "";
    public int Pieces => Qty * Product.BOX;
    public decimal Amount => Pieces * Product.RATE;
}

public sealed class Order
{
    public int OrdNo;
    public string Unid = "", Username = "", Party = "", Transporter = "", LrNo = "", DispatchDet = "";
    public DateTime Date;
    public List<CartLine> Lines = new();
    public int Cartons => Lines.Sum(l => l.Qty);
    public int Pieces => Lines.Sum(l => l.Pieces);
    public decimal Amount => Lines.Sum(l => l.Amount);
}

public static class Store
{
    public static readonly object Gate = new();
    public static CompanyData Data = new();
    public static readonly Dictionary<string, Device> Devices = new();
    public static readonly List<Order> Orders = new();
    public static readonly List<(DateTime At, string Unid, string Remarks)> Feedback = new();
    public static int LastBillNo, LastOrdNo;

    public static readonly JsonSerializerOptions Json = new()
    {
        IncludeFields = true,
        PropertyNameCaseInsensitive = true,
        ReadCommentHandling = JsonCommentHandling.Skip,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>Reads the data file (again at each start); the state is left as it is.</summary>
    public static void Load(string path)
    {
        var data = JsonSerializer.Deserialize<CompanyData>(File.ReadAllText(path), Json)
            ?? throw new InvalidDataException(path + " is empty");
        foreach (var p in data.Products)
            if (!data.SubCategories.Any(s => data.InSubCategory(s).Contains(p)))
                throw new InvalidDataException($"{path}: {p.PRD_CODE} names no known category / sub-category");
        lock (Gate) Data = data;
    }
}
