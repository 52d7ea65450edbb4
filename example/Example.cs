// The desktop application's part, which it does through COM by the ProgId KNmMaocsBD.KNmMaocs:
// `Example.exe HOST PORT USER PASSWORD` logs in to the application server and, once the login is
// accepted, makes two calls.
using System;
using KNmMaocsBD;

public static class Example
{
    public static void Main(string[] args)
    {
        var maocs = new KNmMaocs();
        maocs.Set_Appserver(args[0], args[1]);
        object output;
        string error;
        var result = maocs.ProgramLogin(new object[] { args[2], args[3] }, out output, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + Show(output) + " " + error);
        if (result == 1)
        {
            maocs.Dispose();
            return;
        }
        Console.WriteLine("BuscarFechaServidor: " + maocs.BuscarFechaServidor());
        result = maocs.EjecutarSQL(new object[] { "select 1" }, out output, out error);
        Console.WriteLine("EjecutarSQL: " + result + " " + Show(output) + " " + error);
        maocs.Dispose();
    }

    private static string Show(object value)
    {
        var array = value as object[];
        return array != null ? "{" + string.Join(", ", array) + "}" : Convert.ToString(value);
    }
}
