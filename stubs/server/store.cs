// Stand-in for the cloud server's storage behind xyz2.php and xyz5.php (shared/PROTOCOL.md), kept in <datafolder>/db.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

// one table: kind is sub (sub-user), grp, scene, prog, device, sol (solution: owner = sub-user id, dev = scene id),
// ses (multi-user session: name = server, text = scene, dev = relay session) and cli (its client: owner = session id, num = slot)
class row
{
    public int id, num, ver;
    public string kind = "", owner = "", name = "", pw = "", dev = "", cat = "", icon = "", date = "", text = "", scenes = "", ed = "", de = "", status = "";
    public byte[] data;
}

class store
{
    class db { public int next = 1; public List<row> rows = new List<row>(); }
    static readonly JsonSerializerOptions opt = new JsonSerializerOptions { IncludeFields = true };
    readonly string file;
    readonly db d;
    string saved; // db.json as last written

    public store(string folder)
    {
        Directory.CreateDirectory(folder);
        file = Path.Combine(folder, "db.json");
        d = File.Exists(file) ? JsonSerializer.Deserialize<db>(File.ReadAllText(file), opt) : new db();
        saved = JsonSerializer.Serialize(d, opt);
    }

    static string now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    IEnumerable<row> all(string kind) => d.rows.Where(r => r.kind == kind);
    row byid(string kind, string id) => all(kind).FirstOrDefault(r => r.id.ToString() == id);
    row add(row r) { r.id = d.next++; r.date = now; d.rows.Add(r); return r; }
    int remove(Predicate<row> p) => d.rows.RemoveAll(p);
    static string ok(bool b) => b ? "*OKI" : "*NOK";

    // a string is sent crypted, bytes as they are
    public object Run(bool xyz5, string cmd, Dictionary<string, byte[]> fields)
    {
        System.Threading.Thread.Sleep(serverhost.Delay);
        lock (this)
        {
            var f = cmd.Split('*');
            string a(int i) => i < f.Length ? f[i] : "";
            byte[] bin = fields.TryGetValue("bindata", out var bd) ? bd : new byte[0];
            object answer = xyz5 ? session(f, a, bin) : cloud(f, a, fields, bin);
            // only after a change, to a temporary file moved into place: a write cut short leaves db.json as it was
            string json = JsonSerializer.Serialize(d, opt);
            if (json != saved)
            {
                File.WriteAllText(file + ".tmp", json);
                File.Move(file + ".tmp", file, true);
                saved = json;
            }
            return answer;
        }
    }

    object cloud(string[] f, Func<int, string> a, Dictionary<string, byte[]> fields, byte[] bin)
    {
        row r;
        switch (f[0])
        {
            case "u": case "H": case "L": return "*NOK****"; // sign-in and licence: always refused
            case "h": return "*OKI";
            case "O":
                r = all("sub").FirstOrDefault(s => s.owner == a(1) && s.name == a(2) && s.pw == a(3));
                return r == null ? "*NOK" : "*OKI*" + r.id;
            case "3":
                r = all("grp").FirstOrDefault(g => g.owner == a(1) && g.name == a(2));
                return r == null ? "*NOK" : "*OKI$" + r.scenes + "$" + r.ed + "$" + r.de;
            case "T": case "5":
                // a sub-user's row (its id again in the 4th column, as mainscript.onseeclick reads it), then its solutions with an empty name
                return "*OKI*" + string.Join("§", all("sub").Where(s => s.owner == a(1) && (f[0] == "T" || s.name.Contains(a(2), StringComparison.OrdinalIgnoreCase)))
                    .SelectMany(s => new[] { string.Join("^", s.id, s.name, s.pw, s.id, s.date, "0", "") }
                        .Concat(all("sol").Where(o => o.owner == s.id.ToString()).Select(o => string.Join("^", o.id, "", o.dev, byid("scene", o.dev)?.name ?? "", o.date, o.num, o.status)))));
            case "t":
                if (a(2) == "" || all("sub").Any(s => s.owner == a(1) && s.name == a(2))) return "*NO1";
                add(new row { kind = "sub", owner = a(1), name = a(2), pw = a(3) });
                return "*OKI";
            case "Q":
                r = byid("sub", a(1));
                if (r != null) { r.name = a(2); r.pw = a(3); }
                return ok(r != null);
            case "q": return ok(remove(x => x.kind == "sub" && x.id.ToString() == a(1) || x.kind == "sol" && x.owner == a(1)) > 0);
            case "4":
                var subs = all("sub").Where(s => s.owner == a(1)).Select(s => s.id.ToString()).ToList();
                remove(x => x.kind == "sub" && x.owner == a(1) || x.kind == "sol" && subs.Contains(x.owner));
                return "*OKI";
            case "6": return "*OKI*" + string.Join("§", all("grp").Where(g => g.owner == a(1)).Select(g => string.Join("^", g.id, g.name, g.scenes, g.ed, g.de)));
            case "7": case "8":
                r = f[0] == "7" ? new row { kind = "grp", owner = a(1) } : byid("grp", a(1));
                if (r == null || f.Length < 6 || f[2] == "") return "*NOK";
                r.name = f[2];
                r.scenes = string.Join("*", f[3..^2]);
                r.ed = f[^2];
                r.de = f[^1];
                if (f[0] == "7") add(r);
                return "*OKI";
            case "9": return ok(remove(x => x.kind == "grp" && x.id.ToString() == a(1)) > 0);
            case "X": return save("scene", a(1), a(3), "", a(2), null, "", "");
            case "Y":
                r = find("scene", a(1), a(2), "");
                return r == null ? "*NO10" : "*OKI*" + r.text;
            case "D": return ok(remove(x => x.kind == "scene" && x.name == a(1) && x.owner == a(2)) > 0);
            case "V": case "v": return "*OKI*" + list("scene", a(1), "", f[0] == "v");
            case "x": return save("prog", a(1), a(3), a(4), a(2), null, "", "");
            case "y":
                r = find("prog", a(1), a(2), a(3));
                return r == null ? "*NO11" : "*OKI*" + r.text;
            case "d": return ok(remove(x => x.kind == "prog" && x.name == a(1) && x.owner == a(2) && x.dev == a(3)) > 0);
            case "W": case "w": return "*OKI*" + list("prog", a(1), a(2), f[0] == "w");
            case "z": return save("device", a(1), a(3), "", "", bin, a(2), fields.TryGetValue("icon", out var icon) ? Encoding.Latin1.GetString(icon) : "");
            case "Z":
                r = a(2) == "" ? byid("device", a(1)) : find("device", a(1), a(2), "");
                return r?.data == null || r.data.Length == 0 ? "*NO" : r.data;
            case "0": return ok(remove(x => x.kind == "device" && x.id.ToString() == a(1)) > 0);
            case "B": case "b": return Encoding.UTF8.GetBytes("*OKI*" + list("device", a(1), "", f[0] == "b")); // plain text, not crypted
            case "o":
                r = all("sol").FirstOrDefault(o => o.owner == a(1) && o.dev == a(2)) ?? add(new row { kind = "sol", owner = a(1), dev = a(2) });
                r.data = bin;
                r.num++;
                r.date = now;
                return "*OKI";
            case "A":
                r = all("sol").FirstOrDefault(o => o.owner == a(1) && o.dev == a(2));
                return r?.data == null || r.data.Length == 0 ? "*NO" : r.data;
            case "a":
                r = all("sol").FirstOrDefault(o => o.owner == a(1) && o.dev == a(2));
                if (r != null) r.status = a(3);
                return ok(r != null);
            case "2":
                r = byid("scene", a(2));
                return r == null ? "*NO" : save("scene", r.name, a(1), "", r.text, null, "", "");
        }
        return "*NO0"; // any other sign-in or account command is refused too
    }

    // the user's own first, else a global one (owner 0)
    row find(string kind, string owner, string name, string dev) =>
        all(kind).Where(x => x.name == name && x.dev == dev && (x.owner == owner || x.owner == "0")).OrderBy(x => x.owner == owner ? 0 : 1).FirstOrDefault();

    string list(string kind, string owner, string dev, bool global) =>
        string.Join(";", all(kind).Where(x => x.dev == dev && (x.owner == owner || global && x.owner == "0"))
            .Select(x => string.Join("%", x.name, x.date, x.owner, x.id) + (kind == "device" ? "%" + x.cat + "%" + x.icon : "")));

    string save(string kind, string name, string owner, string dev, string text, byte[] data, string cat, string icon)
    {
        if (name == "") return "*NOK";
        var r = all(kind).FirstOrDefault(x => x.name == name && x.owner == owner && x.dev == dev);
        if (r == null)
        {
            if (kind == "scene" && all("scene").Count(x => x.owner == owner) >= serverhost.MaxScenes) return "*NO1002";
            r = add(new row { kind = kind, name = name, owner = owner, dev = dev });
        }
        r.text = text;
        r.data = data;
        r.cat = cat;
        r.icon = icon;
        r.date = now;
        return "*OKI*" + r.id;
    }

    object session(string[] f, Func<int, string> a, byte[] bin)
    {
        if (f[0] == "0") return "*OKI*" + add(new row { kind = "ses", owner = a(1), name = a(2), text = a(3), status = "0" }).id;
        row s = byid("ses", a(1));
        if (s == null) return "*NO1*";
        var cs = all("cli").Where(x => x.owner == s.id.ToString()).ToList();
        row c = cs.FirstOrDefault(x => x.num.ToString() == a(2));
        switch (f[0])
        {
            case "1":
                c = cs.FirstOrDefault(x => x.name == a(2));
                if (c == null)
                {
                    int slot = 1;
                    while (cs.Any(x => x.num == slot)) slot++;
                    int max = relay.Capacity(s.dev);
                    if (max > 0 && slot > max) return "*NO4*";
                    c = add(new row { kind = "cli", owner = s.id.ToString(), name = a(2), num = slot, status = "0" });
                }
                return "*OKI*" + c.num + "*" + s.name + "*" + s.dev + "*" + s.text;
            case "2":
                s.status = a(2);
                s.dev = a(3);
                return "*OKI*" + slots(cs, x => x.status + "*" + x.ver + "*" + x.name);
            case "3": case "4":
                if (c == null) return "*NO2*";
                c.status = a(3);
                if (f[0] == "3" && bin.Length > 0) { c.data = bin; c.ver++; }
                return "*OKI*" + slots(cs, x => x.status + "*" + x.name);
            case "5": return c?.data == null ? "*NO" : c.data;
        }
        return "*NO0";
    }

    // one entry per slot from 1, each ended by $ (empty for a free slot)
    static string slots(List<row> cs, Func<row, string> entry) =>
        string.Concat(Enumerable.Range(1, cs.Count == 0 ? 0 : cs.Max(x => x.num)).Select(i => cs.FirstOrDefault(x => x.num == i) is row c ? entry(c) + "$" : "$"));
}
