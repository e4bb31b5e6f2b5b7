using UpdateDetection.Model;

namespace UpdateDetection
{
}
