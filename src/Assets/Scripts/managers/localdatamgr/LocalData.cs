/*
 * Pairs a name with a value of any type in a class marked serializable.
 */
namespace Assets.Scripts.managers.localdatamgr
{
    [System.Serializable]
    public class LocalData<T>
    {
        public string dataName;
        public T dataValue;
        public LocalData(string _dataName,T _dataValue)
        {
            dataName = _dataName;
            dataValue = _dataValue;
        }
    }
}
