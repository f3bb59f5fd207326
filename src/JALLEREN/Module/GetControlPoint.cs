/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using TOUModel;
using Newtonsoft.Json;

namespace JALLEREN.Module
{
    public class GetControlPoint
    {
      
        public GetControlPoint()
        {
        }
      
    }
}
