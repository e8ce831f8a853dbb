// Converts one invoice file into a Bulgarian e-invoice file:
//   dotnet run --project examples/Convert -- eslog SOURCE DEST
//   dotnet run --project examples/Convert -- efaktura SOURCE DEST
using System;
using Jalberia.e_Invoice.Shared;
using Jalberia.e_Invoice.Shared.Conversion;

if (args.Length != 3 || (args[0] != "eslog" && args[0] != "efaktura"))
{
    Console.Error.WriteLine("usage: eslog|efaktura SOURCE DEST");
    return 1;
}
if (args[0] == "eslog")
    new eSLOGConversion().LoadFromBaseFile(args[1], args[2]);
else
    new XmlConversion().Convert(args[1], args[2]);
Console.WriteLine("written: " + args[2]);
return 0;
