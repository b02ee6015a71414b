/*
 * Forwards calls to a subassembly class in a proxy DLL, building that DLL from a text template
 * when needed. The static constructor runs once before the class is first used. It decides whether
 * the proxy must be rebuilt, compiles it through CompileCodes, and then loads it with
 * InitializeMethods. That load stores one shared instance and four MethodInfo values in static
 * fields. Every wrapper instance then calls those same fields, so all wrappers share one proxy
 * object.
 */
namespace Subassembly
{
    using System;
    using System.Windows.Forms;
    using System.CodeDom.Compiler;
    using System.Reflection;
    using System.IO;
    
    
     class RStO12_Tafel_6_Zeile_2_V2019_1
    {
        /// <summary>
        /// Single proxy object created by InitializeMethods; every wrapper method invokes on it.
        /// </summary>
        private static object _subassemblyProxy;
        
        private static MethodInfo _DrawMethod;
        
        private static MethodInfo _GetLogicalNamesMethod;
        
        private static MethodInfo _GetInputParametersMethod;
        
        private static MethodInfo _GetOutputParametersMethod;
        
        //The static constructor that reads the original compiled subassembly library, and then defines the nested subassembly Method information once
        static RStO12_Tafel_6_Zeile_2_V2019_1()
        {
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;
            // The proxy DLL sits beside this assembly, while the template is looked up beside the
            // host executable, so the two folders can differ.
            string originalPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string proxyDLLPath = Path.Combine(originalPath, "86e8c5b9b7a4495f947b206b11b92ad2_Proxy.dll");
            string proxyDLLTemplatePath = Path.GetDirectoryName(Application.ExecutablePath);
            proxyDLLTemplatePath = Path.Combine(proxyDLLTemplatePath, "ProxyDllTemplate.tpl");
            bool recompileProxyDLL = false;
            // Rebuild when the proxy is missing, or when the template exists and was written later
            // (proxy 10:00, template 11:00 gives proxyTime < templateTime). If the template is
            // absent, an existing proxy is reused as is.
            if ((File.Exists(proxyDLLPath) == false))
            {
                recompileProxyDLL = true;
            }
            else if ((File.Exists(proxyDLLTemplatePath) == true))
            {
                DateTime proxyTime = File.GetLastWriteTime(proxyDLLPath);
                DateTime templateTime = File.GetLastWriteTime(proxyDLLTemplatePath);
                if ((proxyTime < templateTime))
                {
                    recompileProxyDLL = true;
                }
            }
            if (recompileProxyDLL)
            {
                // Reached with no template only when the proxy is also missing, and then
                // ReadAllText throws.
                string dllTemplate = File.ReadAllText(proxyDLLTemplatePath);
                // Placeholders in the template are swapped for this class name, a file name and a
                // version string before compiling.
                string sourcecode = dllTemplate.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_6_Zeile_2_V2019_1");
                sourcecode = sourcecode.Replace("%XamlFileName_Proxy%", "86e8c5b9b7a4495f947b206b11b92ad2");
                sourcecode = sourcecode.Replace("%Version_Proxy%", "13.0.613.0");
                string[] assembliesReferenced = new string[] {
		        "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll"};
                // The old proxy is removed first, so a failed compile leaves no stale DLL at the
                // output path.
                if ((File.Exists(proxyDLLPath) == true))
                {
                    File.Delete(proxyDLLPath);
                }
                CompileCodes(sourcecode, assembliesReferenced, proxyDLLPath);
            }
            // Runs after any rebuild, so it loads the freshly written file.
            InitializeMethods(proxyDLLPath);
        }
        
        //Extract Method information for nested subassembly
        private static void InitializeMethods(string dllFile)
        {
            // Any load, lookup or construction failure escapes the static constructor with its own
            // cause, as a compile error does.
            try
            {                
                // Loads from the given path, so the proxy's class is found in that exact file.
                Assembly assembly = Assembly.LoadFrom(dllFile);              
                //Load Subassembly class
                Type myClass = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_6_Zeile_2_V2019_1", true);                               
                 //Get these instance MethodInfo 
                _DrawMethod = myClass.GetMethod("Draw");                 
                // GetMethod yields null when no single public method has this name, and a later
                // Invoke on it would throw.
                _GetLogicalNamesMethod = myClass.GetMethod("GetLogicalNames");                 
                _GetInputParametersMethod = myClass.GetMethod("GetInputParameters");                 
                _GetOutputParametersMethod = myClass.GetMethod("GetOutputParameters");                                 
                //create an instance
                _subassemblyProxy = Activator.CreateInstance(myClass);                 
            }
            catch (Exception)
            {                
                throw;
            }
        
        }                
        
        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {            
            // Set up parameters for compilation
            CompilerParameters cp = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            // Produces a library rather than an executable.
            cp.GenerateExecutable = false;
            using (Microsoft.CSharp.CSharpCodeProvider csharpCompiler = new Microsoft.CSharp.CSharpCodeProvider())
            {
                CompilerResults cr = csharpCompiler.CompileAssemblyFromSource(cp, new string[] {
                sourceCodes});
                // Any compile error stops the static constructor, so the type fails to initialize
                // and later uses keep failing.
                if (cr.Errors.HasErrors)
                {
                    throw new ApplicationException("Failed to compile assembly from source!" + cr.Errors.ToString());
                }            
            }
        }
        
        public void Draw()
        {
            // Passing null arguments requires the proxy method to take no parameters; its return
            // value is discarded.
            _DrawMethod.Invoke(_subassemblyProxy, null);            
        }
        
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);            
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);            
        }
        
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);            
        }
        
        
         
    }
}
