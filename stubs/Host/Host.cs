// A plain stand-in for the CAD host program: it loads a subassembly DLL, creates the class and
// calls the named methods in order on that one instance.
namespace Host
{
    using System;
    using System.Reflection;

    static class Program
    {
        static void Main(string[] args)
        {
            Type type = Assembly.LoadFrom(args[0]).GetType(args[1], true);
            object subassembly = Activator.CreateInstance(type);
            for (int i = 2; i < args.Length; i++)
            {
                type.GetMethod(args[i]).Invoke(subassembly, null);
            }
        }
    }
}
