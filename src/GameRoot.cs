using UnityEngine;
using Core;
using Assets.Scripts.utility.Singleton;
using UnityEngine.SceneManagement;

public class GameRoot : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Kept across scene loads so RootManager keeps getting Update and LateUpdate calls.
        DontDestroyOnLoad(this);
        //初始化游戏管理类
        TSingleton<RootManager>.Instance.Init();
    }

    // Update is called once per frame
    void Update()
    {
        TSingleton<RootManager>.Instance.Update();
    }

    /// <summary>
    /// Destroying this object also tears down the RootManager.
    /// </summary>
    void OnDestroy()
    {
        TSingleton<RootManager>.Instance.Destroy();
    }

    private void LateUpdate()
    {
        TSingleton<RootManager>.Instance.LateUpdate();
    }
}
