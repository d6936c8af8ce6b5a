/*
 * A reference-counted pooled object (see PooledObject).
 */
namespace RalteNex
{
    public interface IPooledObject
    {
        void Retain();
        void Release();
    }
}
