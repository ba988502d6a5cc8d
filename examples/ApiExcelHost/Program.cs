using System;
using System.Reflection;

namespace ApiExcelHost
{
    /// <summary>
    /// Example host: does what the native host does through CLR hosting, calling
    /// ApiExcel.Program.[Method](string) with one parameter text and printing what it returns.
    /// Usage: ApiExcelHost [Method] [parameter text]
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: ApiExcelHost <Method> <parameter text>");
                return 2;
            }

            MethodInfo method = typeof(ApiExcel.Program).GetMethod(args[0], new Type[] { typeof(string) });
            object result = method.Invoke(null, new object[] { args[1] });
            Console.WriteLine(result);
            return 0;
        }
    }
}
