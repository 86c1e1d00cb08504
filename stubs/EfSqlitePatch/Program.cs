// Stand-in tooling for SQL Server (see README): System.Data.SQLite.EF6 1.0.115.5 calls
// SQLiteConnection.ParseConnectionString(string, bool, bool), which System.Data.SQLite 2.0.4 replaced by
// (string, bool, bool, bool strict). This rewrites those calls to the new overload with strict = false and
// points the assembly reference at 2.0.4.0. Usage: EfSqlitePatch <EF6 dll in> <System.Data.SQLite 2.0.4 dll> <EF6 dll out>
using System;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

var module = ModuleDefinition.ReadModule(args[0]);
var sqlite = ModuleDefinition.ReadModule(args[1]);
var target = sqlite.Types.First(t => t.FullName == "System.Data.SQLite.SQLiteConnection")
    .Methods.First(m => m.Name == "ParseConnectionString" && m.Parameters.Count == 4);
var reference = module.AssemblyReferences.First(r => r.Name == "System.Data.SQLite");
reference.Version = sqlite.Assembly.Name.Version;
int patched = 0;
foreach (var method in module.Types.SelectMany(t => t.NestedTypes.Prepend(t)).SelectMany(t => t.Methods).Where(m => m.HasBody))
{
    var il = method.Body.GetILProcessor();
    foreach (var call in method.Body.Instructions.Where(i => (i.OpCode == OpCodes.Call || i.OpCode == OpCodes.Callvirt)
        && i.Operand is MethodReference m && m.Name == "ParseConnectionString" && m.Parameters.Count == 3).ToList())
    {
        il.InsertBefore(call, il.Create(OpCodes.Ldc_I4_0));
        call.Operand = module.ImportReference(target);
        patched++;
    }
}
module.Write(args[2]);
Console.WriteLine($"EfSqlitePatch: {patched} call(s) rebound in {args[2]}");
return patched > 0 ? 0 : 1;
