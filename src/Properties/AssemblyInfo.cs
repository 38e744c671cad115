using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Fentevan")]
[assembly: AssemblyDescription("人人网 Windows Phone 客户端")]
[assembly: AssemblyProduct("Fentevan")]
[assembly: ComVisible(false)]
[assembly: Guid("5b0c3f1e-8a57-4d2c-9d43-2f6b7c1e9a10")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: NeutralResourcesLanguage("zh-CN")]
