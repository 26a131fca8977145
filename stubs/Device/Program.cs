// Stand-in of the phone: `dotnet run --project stubs/Device [DATA_DIR]`, then one command a line.
using System;
using Device;

using (var handset = Handset.Start(args.Length > 0 ? args[0] : null))
{
    Console.WriteLine(handset.Output);
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        if (line.Trim().Length > 0)
        {
            Console.WriteLine(handset.Run(line.Trim()));
        }
    }
}
