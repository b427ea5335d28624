/*
 * Named base factory whose NewCommunicationProcess only logs a warning and returns null;
 * subclasses override it to build real processes.
 */
namespace DeviceIO
{
    public class CommunicationProcessFactory
    {
        private string _name;

        public CommunicationProcessFactory(string name)
        {
            _name = name;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Callers must handle a null result.
        /// </summary>
        public virtual CommunicationProcess NewCommunicationProcess(Connection connection)
        {
            string thisString = string.Format("{0}.NewCommunicationProcess( {1} )", this, connection);
            Obnenex.SystemLog.Warning(string.Format("{0}: should not be here.", thisString));
            return null;
        }
    }
}
