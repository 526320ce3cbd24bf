// Stand-in for the trading company's web server, which can't be had: the calls the app makes, each
// answer computed from the request, the data file and the state in Store. What the company's staff
// or an SMS gateway would do is done at once and printed as one line (an SMS, an approval, a
// dispatch, a feedback). "Approved" means: registered, OTP verified, not a guest.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace Server;

static class Calls
{
    public static readonly Dictionary<string, Func<IQueryCollection, object[]>> Map = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Register"] = Register, ["ResendOtp"] = ResendOtp, ["chkOtp"] = ChkOtp, ["ChkUid"] = ChkUid,
        ["DeleteRegister"] = DeleteRegister, ["getuser"] = GetUser, ["UpdateUser"] = UpdateUser, ["Logout"] = Logout,
        ["getCategory"] = GetCategory, ["getSubCatg"] = GetSubCatg, ["getPrdList"] = GetPrdList, ["Miscsearch"] = MiscSearch,
        ["chkProduct"] = ChkProduct, ["SaveCart"] = SaveCart, ["getCart"] = GetCart, ["UpdateCart"] = UpdateCart,
        ["DeleteCart"] = DeleteCart, ["ConfirmOrder"] = ConfirmOrder, ["getBooking"] = GetBooking,
        ["getCDet"] = GetCDet, ["GetDetails"] = GetDetails, ["ShareMsg"] = ShareMsg, ["SaveFeedback"] = SaveFeedback,
        ["AboutUs"] = q => One(new { Data.AboutUs.SUBJECT, Data.AboutUs.MSG }),
        ["TC"] = q => One(new { Data.Terms.SUBJECT, Data.Terms.MSG }),
    };

    static CompanyData Data => Store.Data;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly object[] None = Array.Empty<object>();

    static string Arg(IQueryCollection q, string key) => q[key].ToString().Trim();
    static bool Is(IQueryCollection q, string key, string value) => Arg(q, key).Equals(value, StringComparison.OrdinalIgnoreCase);
    static object[] One(object row) => new[] { row };
    static object[] Result(int result, string message) => One(new { result, message });
    static Device? DeviceOf(IQueryCollection q) => Store.Devices.GetValueOrDefault(Arg(q, "unid"));
    static Device? ApprovedOf(IQueryCollection q) => DeviceOf(q) is { Approved: true } d ? d : null;
    static bool Mobile(string s) => Regex.IsMatch(s, "^[0-9]{10}$");
    static bool Cartons(string s, out int n) => int.TryParse(s, NumberStyles.None, Inv, out n) && n > 0;
    static bool BirthDate(string s, out DateTime d) => DateTime.TryParseExact(s, "dd/MM/yyyy", Inv, DateTimeStyles.None, out d);
    static string Day(DateTime d) => d.ToString("dd-MM-yyyy", Inv); // the app's ConvertText "D" reads dd-MM-yyyy
    static int InCatalogue(CartLine l) => Data.Find(l.Product.PRD_CODE) != null ? 1 : 0;
    const string NotSubscribed = "Please check your subscription status.";

    // ---- registration, OTP, profile ----

    static object[] Register(IQueryCollection q)
    {
        string unid = Arg(q, "unid"), name = Arg(q, "username"), mobno = Arg(q, "mobno");
        if (DeviceOf(q) is { Approved: true } known)
            return One(new { result = 1, name = known.Username, message = "This device is already registered." });
        if (unid == "") return Result(4, "The device id is missing.");
        var device = new Device { Unid = unid, Username = name, Mobno = mobno, Compname = Arg(q, "compname"), Regid = Arg(q, "regid"), Apnsid = Arg(q, "apnsid") };
        BirthDate(Arg(q, "dob"), out device.Dob);
        if (Arg(q, "skip") == "1")
        {
            device.Guest = true;
            Store.Devices[unid] = device;
            return Result(3, "Welcome, guest.");
        }
        if (name == "") return Result(4, "Please enter User Name.");
        if (!Mobile(mobno)) return Result(4, "Please enter a valid 10 digit Mobile No.");
        if (device.Dob == default) return Result(4, "Please enter a valid Date of Birth (dd/MM/yyyy).");
        Store.Devices[unid] = device;
        return One(SendOtp(device, mobno, false, 10));
    }

    /// <summary>Makes an OTP for the number, "sends" it (prints it) and returns the answer row.</summary>
    static object SendOtp(Device device, string mobno, bool mobVerify, int result)
    {
        int seconds = int.TryParse(Environment.GetEnvironmentVariable("OTP_LIFETIME"), out var s) && s > 0 ? s : 90;
        device.Otp = new Otp
        {
            Code = RandomNumberGenerator.GetInt32(1_000_000).ToString("D6", Inv),
            Mobno = mobno, MobVerify = mobVerify, Expires = DateTime.UtcNow.AddSeconds(seconds),
        };
        Console.WriteLine($"sms to {mobno}: OTP {device.Otp.Code}");
        // Lines are joined by a literal backslash-n, which the app turns into line breaks.
        var otptext = $"An OTP has been sent by SMS to {mobno}.\\nIt is valid for {seconds} seconds.";
        return new { result, otptext, otpexpiry = seconds };
    }

    static object[] ResendOtp(IQueryCollection q)
    {
        var device = DeviceOf(q);
        if (device == null) return Result(0, "This device is not registered.");
        if (Arg(q, "mobverify") == "1")
        {
            var mobno = Arg(q, "mobno");
            return Mobile(mobno) ? One(SendOtp(device, mobno, true, 1)) : Result(0, "Please enter a valid 10 digit Mobile No.");
        }
        if (device.Otp is { MobVerify: false } otp && otp.Expires > DateTime.UtcNow)
            return Result(2, "The OTP already sent is still valid.");
        if (!Mobile(device.Mobno)) return Result(0, "This registration has no mobile number.");
        return One(SendOtp(device, device.Mobno, false, 1));
    }

    static object[] ChkOtp(IQueryCollection q)
    {
        var device = DeviceOf(q);
        bool mobVerify = Arg(q, "mobverify") == "1";
        if (device?.Otp is not { } otp || otp.MobVerify != mobVerify || otp.Code != Arg(q, "otp"))
            return Result(0, "Invalid OTP.");
        if (otp.Expires <= DateTime.UtcNow) return Result(2, "OTP expired. Please ask for a new one.");
        device.Otp = null;
        if (mobVerify)
        {
            device.VerifiedNumbers.Add(otp.Mobno);
            return Result(1, $"Mobile No. {otp.Mobno} verified.");
        }
        device.Verified = true;
        device.VerifiedNumbers.Add(otp.Mobno);
        Console.WriteLine($"approved: {device.Username} ({device.Mobno}), device {device.Unid}");
        return Result(1, $"Thank you, {device.Username}.\\nYour registration is verified and approved.");
    }

    static object[] ChkUid(IQueryCollection q)
    {
        var device = DeviceOf(q);
        if (device is { Approved: true }) return One(new { result = 1, name = device.Username });
        return Result(0, device == null ? "This device is not registered."
            : device.Guest ? "Guest users have no subscription. Please register."
            : "Your registration waits for its OTP to be verified.");
    }

    static object[] DeleteRegister(IQueryCollection q) =>
        Store.Devices.Remove(Arg(q, "unid")) ? Result(1, "Registration and cart removed.") : Result(0, "This device is not registered.");

    static object[] GetUser(IQueryCollection q) => DeviceOf(q) is { } d
        ? One(new { MOBNO = d.Mobno, COMPNAME = d.Compname, USERNAME = d.Username, DATEOFBIRTH = d.Dob.ToString("MM/dd/yyyy", Inv) })
        : None;

    static object[] UpdateUser(IQueryCollection q)
    {
        var device = DeviceOf(q);
        string mobno = Arg(q, "mobno"), name = Arg(q, "username");
        if (device == null || !Mobile(mobno) || name == "" || !BirthDate(Arg(q, "dob"), out var dob))
            return Result(0, "Details not saved.");
        if (mobno != device.Mobno && !device.VerifiedNumbers.Contains(mobno))
            return Result(0, "Please verify the new mobile number by OTP first.");
        (device.Mobno, device.Username, device.Compname, device.Dob) = (mobno, name, Arg(q, "compname"), dob);
        return Result(1, "Details saved.");
    }

    static object[] Logout(IQueryCollection q) => One(new
    {
        message = DeviceOf(q) is { } d ? $"Goodbye, {d.Username}. You are signed out." : "This device is not signed in.",
    });

    // ---- catalogue ----

    static object Row(Group g, IEnumerable<Product> products)
    {
        int count = products.Count();
        return new { g.CCODE, g.CATEGORY, g.PRD_IMAGE, CNT = count, ORD = count > 0 ? 1 : 0 };
    }

    static object[] GetCategory(IQueryCollection q) => Data.Categories.Select(c => Row(c, Data.InCategory(c))).ToArray();

    static object[] GetSubCatg(IQueryCollection q) => Data.SubCategories
        .Where(s => s.CATG.ToString(Inv) == Arg(q, "catg")).Select(s => Row(s, Data.InSubCategory(s))).ToArray();

    static object[] GetPrdList(IQueryCollection q) => Data.SubCategories
        .Where(s => s.CCODE.ToString(Inv) == Arg(q, "subcatg")).SelectMany(Data.InSubCategory).ToArray<object>();

    static object[] MiscSearch(IQueryCollection q)
    {
        var text = Arg(q, "cnd");
        if (text == "" || !Is(q, "type", "M")) return None;
        return Data.Products.Where(p => new[] { p.PRD_NAME, p.PRD_CODE, p.CATEGORY, p.SUBCATG }
            .Any(f => f.Contains(text, StringComparison.OrdinalIgnoreCase))).ToArray<object>();
    }

    // ---- cart ----

    static CartLine? Line(Device? device, IQueryCollection q) => device?.Cart.Find(l => l.BillNo.ToString(Inv) == Arg(q, "billno"));
    static bool InCart(Device device, string code) => device.Cart.Any(l => l.Product.PRD_CODE.Equals(code, StringComparison.OrdinalIgnoreCase));

    static object[] ChkProduct(IQueryCollection q)
    {
        var device = ApprovedOf(q);
        var code = Arg(q, "prd_code");
        int status = device == null ? 0 : Data.Find(code) == null ? 3 : InCart(device, code) ? 2 : 1;
        return One(new { status });
    }

    /// <summary>The line takes name, unit, carton size and rate from the catalogue, not from the request.</summary>
    static object[] SaveCart(IQueryCollection q)
    {
        var device = ApprovedOf(q);
        var product = Data.Find(Arg(q, "prd_code"));
        if (device == null) return Result(0, NotSubscribed);
        if (InCart(device, Arg(q, "prd_code"))) return Result(2, "Already in the cart.");
        if (product == null || !Cartons(Arg(q, "box"), out int cartons)) return Result(3, "Unknown product or number of cartons.");
        device.Cart.Add(new CartLine { BillNo = ++Store.LastBillNo, Date = DateTime.Now, Product = product, Qty = cartons, Remarks = Arg(q, "remarks") });
        return Result(1, $"{product.PRD_NAME}: {cartons} x {product.BOX} {product.PRD_UNIT} added to the cart.");
    }

    static object[] GetCart(IQueryCollection q)
    {
        var lines = DeviceOf(q)?.Cart ?? new List<CartLine>();
        if (!Is(q, "option", "details")) return One(new { CNT = lines.Count });
        return lines.Select(l => (object)new
        {
            BILLNO = l.BillNo, BILLDATE = Day(l.Date), l.Product.PRD_CODE, l.Product.PRD_NAME, l.Product.PRD_UNIT,
            QTY = l.Qty, l.Product.BOX, QUANTITY = l.Pieces, l.Product.RATE, l.Product.MOQ, REMARKS = l.Remarks,
            IMAGENAME = l.Product.IMG, PRDSTATUS = InCatalogue(l),
        }).ToArray();
    }

    static object[] UpdateCart(IQueryCollection q)
    {
        var line = Line(DeviceOf(q), q);
        if (line == null || !Cartons(Arg(q, "box"), out int cartons)) return Result(0, "Cart not updated.");
        (line.Qty, line.Remarks) = (cartons, Arg(q, "remarks"));
        return Result(1, "Cart updated.");
    }

    static object[] DeleteCart(IQueryCollection q)
    {
        var device = DeviceOf(q);
        var line = Line(device, q);
        return line != null && device!.Cart.Remove(line) ? Result(1, "Removed from the cart.") : Result(0, "Not in the cart.");
    }

    // ---- orders and dispatches ----

    /// <summary>Makes an order of the cart and, as the company's staff would, dispatches it in full.</summary>
    static object[] ConfirmOrder(IQueryCollection q)
    {
        var device = ApprovedOf(q);
        if (device == null) return Result(0, NotSubscribed);
        if (device.Cart.Count == 0) return Result(0, "Your cart is empty.");
        var order = new Order
        {
            OrdNo = ++Store.LastOrdNo, Unid = device.Unid, Username = device.Username, Date = DateTime.Now,
            Party = device.Compname != "" ? device.Compname : device.Username,
            Lines = device.Cart.ToList(), Transporter = Data.Company.TRANSPORTER,
        };
        device.Cart.Clear();
        order.LrNo = $"LR{order.Date:yyMMdd}{order.OrdNo:D3}";
        order.DispatchDet = $"Sent in full on {Day(order.Date)} by {order.Transporter}";
        Store.Orders.Add(order);
        Console.WriteLine($"dispatched: order {order.OrdNo} to {order.Party}: lines {order.Lines.Count}, cartons {order.Cartons}, "
            + $"pcs {order.Pieces}, amount {order.Amount.ToString("0.00", Inv)}, by {order.Transporter}, LR {order.LrNo}");
        return One(new { result = 1, ORDNO = order.OrdNo, message = $"Order No. {order.OrdNo} placed." });
    }

    static object[] GetBooking(IQueryCollection q)
    {
        bool dispatches = Is(q, "type", "D");
        if (!dispatches && !Is(q, "type", "O")) return None;
        var orders = Store.Orders.Where(o => o.Unid == Arg(q, "unid")).OrderByDescending(o => o.OrdNo);
        if (!Is(q, "option", "details"))
            return orders.Select(o => dispatches
                ? (object)new { ORDNO = o.OrdNo, BILLDATE = Day(o.Date), OF1 = o.Transporter, OF2 = o.Party, LRNO = o.LrNo,
                    QTY = o.Lines.Count, BOX = o.Cartons, QUANTITY = o.Pieces, AMOUNT = o.Amount, DISPATCHDET = o.DispatchDet }
                : new { ORDNO = o.OrdNo, BILLDATE = Day(o.Date), USERNAME = o.Username,
                    QTY = o.Lines.Count, BOX = o.Cartons, QUANTITY = o.Pieces, COMMENT = "Dispatched in full" }).ToArray();
        var order = orders.FirstOrDefault(o => o.OrdNo.ToString(Inv) == Arg(q, "cnd"));
        if (order == null) return None;
        return order.Lines.Select((l, i) => dispatches
            ? (object)new { SER_NO = i + 1, l.Product.PRD_CODE, l.Product.PRD_NAME, QTY = l.Qty, QUANTITY = l.Pieces, AMOUNT = l.Amount,
                IMAGENAME = l.Product.IMG, PRDSTATUS = InCatalogue(l), BILLDATE = Day(order.Date), PAR_NAME = order.Party,
                OF1 = order.Transporter, OF2 = order.Party, LRNO = order.LrNo, DISPATCHDET = order.DispatchDet }
            : new { SER_NO = i + 1, l.Product.PRD_CODE, l.Product.PRD_NAME, QTY = l.Qty, QUANTITY = l.Pieces, STATUS = "Dispatched",
                REMARKS = l.Remarks, IMAGENAME = l.Product.IMG, PRDSTATUS = InCatalogue(l), USERNAME = order.Username,
                BILLDATE = Day(order.Date) }).ToArray();
    }

    // ---- company ----

    static object[] GetCDet(IQueryCollection q)
    {
        var c = Data.Company;
        return One(new { c.COMPNAME, c.CONTACT, c.TELNO1, c.EMAIL, c.CALLNO });
    }

    static object[] GetDetails(IQueryCollection q) => Is(q, "type", "N") ? One(new { Data.Company.SMSNO }) : None;

    static object[] ShareMsg(IQueryCollection q) => One(new { Data.Company.SHAREMSG });

    static object[] SaveFeedback(IQueryCollection q)
    {
        var device = ApprovedOf(q);
        var remarks = Arg(q, "remarks");
        if (device == null) return Result(0, NotSubscribed);
        if (remarks == "") return Result(2, "The feedback was empty.");
        Store.Feedback.Add((DateTime.Now, device.Unid, remarks));
        Console.WriteLine($"feedback from {device.Username} ({device.Mobno}): {remarks}");
        return Result(1, "Thanks for your feedback.");
    }
}
