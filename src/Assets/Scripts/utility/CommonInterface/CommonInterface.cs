/*
 * Lifecycle interfaces that RootManager checks on each listed manager, calling each phase only on
 * managers that implement it.
 */
namespace Assets.Scripts.utility.CommonInterface
{
    public interface IManager
    {
    }

    public interface IInit
    {
        void Init();
    }

    public interface IUpdate
    {
        void Update();
    }

    public interface IDestroy
    {
        void Destroy();
    }

    public interface IOnAllManagerInit
    {
        void OnAllManagerInit();
    }

    public interface IBeforeAllManagerDestroy
    {
        void BeforeAllManagerDestroy();
    }
}
