// The host's part, and no more: a request goes to MainClass.GetData and the answer is printed;
// "start", "update" and "ip" run LisansClientClass as an application does at its start.
using System;
using BelvaVik;
using BelvaVik.Lisans;

class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        if (args.Length == 4 && args[0] == "start")
        {
            LisansClientClass lisans = new LisansClientClass { UygulamaAdı = args[1], UygulamaNo = args[2], Versiyon = args[3], MessageShow = false };
            Console.WriteLine(lisans.LisansStart());
            Console.WriteLine(lisans.MessageReturn);
        }
        else if (args.Length == 3 && args[0] == "update")
        {
            LisansClientClass lisans = new LisansClientClass { UygulamaAdı = "", UygulamaNo = args[1], Versiyon = "", MessageShow = false };
            lisans.LisansStart();
            lisans.UpdateFlag = args[2];
            Console.WriteLine(lisans.GEtUpdate());
        }
        else if (args.Length == 3 && args[0] == "ip")
        {
            new LisansClientClass().WriteipPort(args[1], args[2]);
        }
        else if (args.Length == 1)
        {
            Console.WriteLine(new MainClass().GetData(args[0]));
        }
        else
        {
            Console.WriteLine("example REQUEST | start APPNAME APPNO VERSION | update APPNO FLAG | ip IP PORT");
        }
    }
}
