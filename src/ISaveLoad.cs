/*
 * Contract for objects that write themselves to serialization info and read themselves back from
 * it.
 */
using System.Runtime.Serialization;

public interface ISaveLoad {
    object Load (SerializationInfo info);

    void Save (SerializationInfo info);
}
