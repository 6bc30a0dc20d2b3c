/*
 * Takes parallel arrays of CoderPropID keys and object values.
 */
namespace SevenZip
{
    public interface ISetCoderProperties
    {
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    }
}
