// Plays the COM caller (a Delphi program): KBpDequiBD.KBpDequi against the application server at HOST PORT.
// Usage: Example.exe HOST PORT USER
using System;
using System.Text;
using KBpDequiBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (KBpDequi kb = new KBpDequi())
            {
                // Points kb at the server before any other call, as the tests also do; host and
                // port are passed on as strings.
                kb.Set_Appserver(args[0], args[1]);
                object pDataOUT;
                string pStError;
                // A return of 1 means the login was rejected: the stub server gives 1 and an error
                // text when the user is empty. The example stops there.
                int login = kb.ProgramLogin(new object[] { args[2] }, out pDataOUT, out pStError);
                Console.WriteLine("ProgramLogin: " + login + " " + Texto(pDataOUT) + " " + pStError);
                if (login == 1)
                    return;

                // One OwnerData variable is passed by ref to every provider call that follows.
                object OwnerData = null;
                int ErrorCount;
                // Against ServidorKBpDequi each delta is stored as one packet under its provider
                // name. These two calls make the later read return Ana;Luis; with RecsOut 2.
                kb.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("Ana;"), 0, out ErrorCount, ref OwnerData);
                kb.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("Luis;"), 0, out ErrorCount, ref OwnerData);
                Console.WriteLine("AS_GetProviderNames: " + kb.AS_GetProviderNames());

                int RecsOut;
                // Count -1 asks for every packet, and Params starts as DBNull.Value, as the tests
                // pass it.
                object Params = DBNull.Value;
                byte[] datos = (byte[])kb.AS_GetRecords("Empleados", -1, out RecsOut, 0, null, ref Params, ref OwnerData);
                Console.WriteLine("AS_GetRecords: " + RecsOut + " " + Encoding.UTF8.GetString(datos));

                Console.WriteLine("BuscarFechaServidor: " + kb.BuscarFechaServidor());

                int sql = kb.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError);
                Console.WriteLine("EjecutarSQL: " + sql + " " + Texto(pDataOUT) + " " + pStError);
            }
        }

        private static string Texto(object datos)
        {
            // The cast throws InvalidCastException if the value is not an object[].
            return string.Join(" ", (object[])datos);
        }
    }
}
