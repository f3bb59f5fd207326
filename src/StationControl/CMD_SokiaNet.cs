using System;

namespace StationControl
{
    public class CMD_SokiaNet
    {
        public string CMD_GetStationNEZ { get { throw new NotImplementedException("[station]"); } }

        public string CMD_Look(string har, string var)
        {
            throw new NotImplementedException("[station]");
        }
    }
}
