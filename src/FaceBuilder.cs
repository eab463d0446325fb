/*
 * Validates Face Auth URLs, rewrites their pid query value, and builds encrypted links. Parse
 * checks the URL against a fixed host allowlist and extracts the pid. ReplacePid reuses that check
 * and then swaps the pid. Generate parses the URL, checks the fields, serializes them to JSON,
 * encrypts it with Crypto, and returns the final link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace EnDecrypt.Core;
/// <summary>
/// Serves as the host allowlist and as the source of each environment label; host matching ignores
/// case.
/// </summary>
public static class FaceBuilder{static readonly Dictionary<string,string> Hosts=new(StringComparer.OrdinalIgnoreCase){["form-dev.idcheck-forms.example"]="Develop (US)",["form-dev-kr.idcheck-forms.example"]="Develop (KR)",["form.idcheck-forms.example"]="Live"};
/// <summary>
/// Uses the default case-sensitive comparer, so Generate lowercases the language before the lookup.
/// </summary>
static readonly HashSet<string> Languages=new("aa ab ae af ak am an ar as av ay az ba be bg bh bi bm bn bo br bs ca ce ch co cr cs cu cv cy da de dv dz ee el en eo es et eu fa ff fi fj fo fr fy ga gd gl gn gu gv ha he hi ho hr ht hu hy hz ia id ie ig ii ik io is it iu ja jv ka kg ki kj kk kl km kn ko kr ks ku kv kw ky la lb lg li ln lo lt lu lv mg mh mi mk ml mn mr ms mt my na nb nd ne ng nl nn no nr nv ny oc oj om or os pa pi pl ps pt qu rm rn ro ru rw sa sc sd se sg si sk sl sm sn so sq sr ss st su sv sw ta te tg th ti tk tl tn to tr ts tt tw ty ug uk ur uz ve vi vo wa wo xh yi yo za zh zu".Split(' '));
public static FaceUrl Parse(string input)=>ParseCore(input,true);
private static FaceUrl ParseCore(string input,bool checkDuplicates){var text=input.Trim();if(text.Any(char.IsWhiteSpace)||!Uri.TryCreate(text,UriKind.Absolute,out var u)||u.Scheme!="https"||u.Port!=443||u.UserInfo.Length>0||u.AbsolutePath!="/face-auth"||!Hosts.ContainsKey(u.Host))throw new FormatException("Use a supported HTTPS Face Auth URL: Develop (US), Develop (KR), or Live.");var pid=u.Query.TrimStart('?').Split('&').Select(p=>p.Split('=',2)).Where(p=>Crypto.DecodeOnce(p[0])=="pid").ToArray();if(checkDuplicates&&pid.Length>1)throw new FormatException("The URL contains multiple pid parameters.");return new FaceUrl(text,"https://"+u.Host+"/face-auth",Hosts[u.Host],pid.Length==0||pid[0].Length<2?"":Crypto.DecodeOnce(pid[0][1]).Trim());}
/// <summary>
/// Duplicate pids are allowed here. All of them are removed and one pid goes where the first stood:
/// "a=1&amp;pid=x&amp;pid=y&amp;b=2" becomes "a=1&amp;pid=new&amp;b=2". With no pid, i is -1, so
/// the pid goes first.
/// </summary>
public static string ReplacePid(string input,string pid){ParseCore(input,false);var b=new UriBuilder(input.Trim());var p=b.Query.TrimStart('?').Split('&',StringSplitOptions.RemoveEmptyEntries).ToList();var i=p.FindIndex(x=>Crypto.DecodeOnce(x.Split('=')[0])=="pid");p.RemoveAll(x=>Crypto.DecodeOnce(x.Split('=')[0])=="pid");p.Insert(Math.Max(0,Math.Min(i,p.Count)),"pid="+Crypto.Encode(pid.Trim()));b.Query=string.Join('&',p);return b.Uri.AbsoluteUri;}
/// <summary>
/// Only the listed optional keys are kept, and blank values are skipped. The JSON holds sid first.
/// An empty lang leaves the lang parameter out of the link.
/// </summary>
public static GeneratedLink Generate(string url,string pid,string sid,string key,string lang,Dictionary<string,string> optional,Algorithm algorithm){var u=Parse(url);Crypto.RequireKey(key);pid=pid.Trim();sid=sid.Trim();lang=lang.Trim().ToLowerInvariant();if(pid.Length==0||u.Pid!=pid)throw new FormatException("pid is required and must match the URL.");if(sid.Length==0)throw new FormatException("sid is required. Enter an approved Submission ID.");if(lang.Length>0&&!Languages.Contains(lang))throw new FormatException("Use a two-letter ISO 639-1 language code such as en or ko.");var o=new Dictionary<string,string>{["sid"]=sid};foreach(var n in new[]{"token","authUserId","authCf1","authCf2","authCf3","mainColor","innerColor"}){if(optional.TryGetValue(n,out var v)&&!string.IsNullOrWhiteSpace(v)){if(n.EndsWith("Color")&&!Regex.IsMatch(v,@"\A#[0-9A-Fa-f]{6}\z"))throw new FormatException(n+" requires #RRGGBB.");o[n]=v;}}var plain=JsonTools.Object(o);var cipher=Crypto.Encrypt(plain,key,algorithm);return new GeneratedLink(u.Base+"?pid="+Crypto.Encode(pid)+"&encrypted="+Crypto.Encode(cipher)+(lang.Length==0?"":"&lang="+lang),plain,cipher,algorithm);}
}
