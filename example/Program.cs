// Plays the Delphi MIDAS program: creates KSlEtapa, logs in and uses it as its AppServer.
// Usage: Example.exe HOST PORT USER PASSWORD
using System;
using System.Runtime.InteropServices;

using KSlEtapaBD;

public static class Program
{
    public static void Main(string[] args)
    {
        KSlEtapa etapa = new KSlEtapa();
        try
        {
            // The first two arguments are HOST and PORT, passed as strings, and USER and PASSWORD
            // follow as the login pair.
            etapa.Set_Appserver(args[0], args[1]);
            object dataOut;
            string txtError;
            int login = etapa.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
            Console.WriteLine("ProgramLogin: " + login + " " + txtError);
            // A non-zero login result ends the run here, and the finally block still disposes the
            // client.
            if (login != 0)
                return;

            // The MIDAS calls below go through the IAppServer interface that KSlEtapa implements.
            Midas.IAppServer appServer = etapa;
            int errorCount, recsOut;
            object ownerData = null, parametros = "";
            object delta = new object[] { new object[] { "001", "Ana" }, new object[] { "002", "Luis" } };
            appServer.AS_ApplyUpdates("EMPLEADOS", delta, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errores");
            // Count -1 asks for every record, and the result is cast to an array whose elements
            // are row arrays.
            object[] filas = (object[])appServer.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, "", ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " filas");
            foreach (object[] fila in filas)
                Console.WriteLine("  " + string.Join(" ", fila));

            object generic;
            // Generic returns an int and fills generic, which is cast to object[] so it can be
            // joined for printing.
            Console.WriteLine("Generic: " + etapa.Generic(new object[] { "a", "b" }, out generic) + " " + string.Join(",", (object[])generic));
        }
        catch (COMException ex)
        {
            Console.WriteLine("COMException: " + ex.Message);
        }
        finally
        {
            etapa.Dispose();
        }
    }
}
