using UpdateDetection.Model;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RenbeZo.Tests")]

namespace UpdateDetection
{
}
