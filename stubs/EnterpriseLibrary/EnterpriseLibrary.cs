// Stand-in for Microsoft Enterprise Library (Logging, ExceptionHandling, Common.Configuration),
// which no package registry serves: just the types that Logging's LoggingHandler names. The logging
// itself is LoggingHandler's own code. Compiled into Logging.dll (Logging/Logging.csproj).
namespace Microsoft.Practices.EnterpriseLibrary
{
}

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    /// <summary>Stand-in: the logging settings section.</summary>
    public class LoggingSettings
    {
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration
{
    /// <summary>Stand-in: the exception handling settings section.</summary>
    public class ExceptionHandlingSettings
    {
    }
}
