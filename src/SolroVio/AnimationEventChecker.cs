using UnityEngine;

namespace SolroVio
{
    public interface IGameSystem
    {
        void Initialize();
        void Release();
    }

    /// <summary>
    /// A MonoBehaviour implementing this also gets Update called by Unity every frame.
    /// </summary>
    public interface IUpdatable
    {
        void Update();
    }
}
