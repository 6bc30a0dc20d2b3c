/*
 * Type tags numbered 0 to 15 in declaration order, from ETypeId_None through the numeric types,
 * string, pointer and class; ETypeId_Max equals 15, the count of members before it.
 */
namespace GameDll
{
    public enum ETypeId
    {
        ETypeId_None,
        ETypeId_bool,
        ETypeId_int8,
        ETypeId_uint8,
        ETypeId_int16,
        ETypeId_uint16,
        ETypeId_int,
        ETypeId_uint,
        ETypeId_int64,
        ETypeId_uint64,
        ETypeId_float,
        ETypeId_double,
        ETypeId_string,
        ETypeId_pointer,
        ETypeId_class,
        ETypeId_Max
    }
}
