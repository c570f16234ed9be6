// Stand-in for the host's common models: the loaded model's columns and the IO enums.
using IDEA.CommonModels.Interfaces;

namespace IDEA.CommonModels.Enums
{
    public enum IODeviceType
    {
        JupiterIO
    }

    public enum IOType
    {
        Mapped
    }
}

namespace IDEA.CommonModels.Interfaces
{
    public interface ITEModelDataProvider
    {
        T ReadModelParameters<T>(string column);
    }
}

namespace IDEA.CommonModels
{
    /// <summary>
    /// The host's provider for the loaded model: one value per model column.
    /// </summary>
    public class TEModelDataProvider(IDictionary<string, object> columns) : ITEModelDataProvider
    {
        public T ReadModelParameters<T>(string column)
        {
            return (T)Convert.ChangeType(columns[column], typeof(T));
        }
    }
}
