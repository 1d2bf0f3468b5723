/*
 * Checks that the first argument exactly matches a CRC algorithm enum name, then prints that
 * algorithm's CRC of the named file in hexadecimal.
 */
using System;

class Program
{
    static int Main(string[] args)
    {
        string[] names = Enum.GetNames(typeof(CRC.CRCalgorithm));
        // A matching name ensures the Enum.Parse call below cannot fail.
        if (args.Length != 2 || Array.IndexOf(names, args[0]) < 0)
        {
            Console.Error.WriteLine("usage: Example <" + String.Join("|", names) + "> <file>");
            return 1;
        }

        CRC crc = new CRC((CRC.CRCalgorithm)Enum.Parse(typeof(CRC.CRCalgorithm), args[0]));
        Console.WriteLine("0x" + crc.GetFileCrc(args[1]).ToString("X"));
        return 0;
    }
}
