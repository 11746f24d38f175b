// Stand-in for the obfuscator's hidden-text class `Strings` (members named `_<hash>`) that the project's code reads.
// The obfuscator keeps the real text in a table of its own, which is not part of the source;
// this stand-in has no table and decodes nothing: every text it is asked for reads as "".
namespace BrivaRel
{
    internal static class Strings
    {
        internal static string _2c94e5e76956b33be47ec813f59f79646d2b7e5b2ba5b10dfeb45c0c134b2c16 { get { return ""; } }
        internal static string _3ce35669f1de58c54b7b151eefd87eb4a9d74b606387b54a06dc3b2403e17a8a { get { return ""; } }
        internal static string _4d3d24fa11eeeef33aaa5c11c28cbdc9f60d97087452a7bc88f0490d0214d8e5 { get { return ""; } }
        internal static string _62a90f964fa325b3fd35ec0ef0032fe521b140518eb64749ad9e7efd1dba31c2 { get { return ""; } }
        internal static string _92d5a8edaf34d47322edc46392b392a76e1b6862ad580557ba595d21126b19e5 { get { return ""; } }
        internal static string _b24a763c5e86212fb7f8e3406aa6e3b78b7f8b23b4719e19a55e677a284a02db { get { return ""; } }
        internal static string _c0322b958c94e6c2e86050e16d549b400f670a22c96e84a9922b5b29b59162bb { get { return ""; } }
        internal static string _c9fdbf8c1942e7407fe01cd4b49787ec125d0ff754c78cd230a6bb06bd6f30e2 { get { return ""; } }
        internal static string _f239230b779d02a20023e68df49bf70e4be5fe6abb95cbc0de9c32e103dbf04b { get { return ""; } }
        internal static string _fc13d59f7d82f55fa552c02c241ac9e1ac202232f69585cea27a68305256a290 { get { return ""; } }
        internal static string _fda5845f73ed06ce1fc08177e65229f80b98f9e81c81c530a3061a59bdc88e06 { get { return ""; } }
    }
}
