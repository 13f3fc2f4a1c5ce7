using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 轮盘状态基类
/// </summary>
public class SlotMachineState
{
    private string _stateName;
    public string StateName
    {
        get { return _stateName; }
        set { _stateName = value; }
    }

    /// <summary>
    /// The name is the key in the manager's map, so two states must not share one.
    /// </summary>
    public SlotMachineState(string name)
    {
        _stateName = name;
    }


    /// <summary>
    ///状态初始化 
    /// </summary>
    public virtual void Init() { }
    /// <summary>
    /// 刷新
    /// </summary>
    /// <param name="deltaTime"></param>
    public virtual void Update(float deltaTime) { }
    /// <summary>
    /// 退出逻辑
    /// </summary>
    public virtual void Exit() { }

    //finish roll(event)
    public virtual void OnSpinEnd() { }

    //user click stop button
    public virtual void StopAutoSpin() { }

    // spin button pressed and released (ISlotMachineUI)
    public virtual void OnSpinButtonPressed() { }
    public virtual void OnSpinButtonReleased() { }

}

/// <summary>
/// 总的状态机管理器
/// </summary>
public class SlotMachineStateManager : MonoBehaviour
{
    /// <summary>
    /// 根据状态名称映射的状态
    /// </summary>
    private Dictionary<string, SlotMachineState> StatesMap = new Dictionary<string, SlotMachineState>();

    /// <summary>
    /// 当前激活状态
    /// </summary>
    private SlotMachineState CurActiveState;


    /// <summary>
    /// Unity creates MonoBehaviours itself, so this constructor should do no work.
    /// </summary>
    public SlotMachineStateManager()
    {
    }

    /// <summary>
    /// 添加一个状态
    /// </summary>
    /// <param name="inState"></param>
    public void AddState(SlotMachineState inState)
    {
        // When a duplicate name is added the first state is kept and the new one is silently
        // dropped.
        if (!StatesMap.ContainsKey(inState.StateName))
        {
            StatesMap.Add(inState.StateName, inState);
        }
    }

    /// <summary>
    /// 根据名称获取目标状态
    /// </summary>
    /// <param name="stateName"></param>
    /// <returns></returns>
    public SlotMachineState GetStateByName(string stateName)
    {
        if (StatesMap.ContainsKey(stateName))
        {
            return StatesMap[stateName];
        }
        return null;
    }

    /// <summary>
    /// 切换Polling中的状态，首先退出老状态，修改当前状态，初始化当前状态
    /// </summary>
    /// <param name="stateName"></param>
    public void GoToState(string stateName)
    {
        // The old state exits even when stateName is unknown, so the current state stays set but
        // already exited.
        if (CurActiveState != null)
        {
            CurActiveState.Exit();
        }

        SlotMachineState state = GetStateByName(stateName);
        if (state != null)
        {
            CurActiveState = state;
            // Init runs again even when switching to the state that is already active.
            CurActiveState.Init();
        }
    }

    /// <summary>
    /// 泛型获取当前状态
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetCurState<T>()
    {
        // A plain reference cast, so T may be the state's own type or one of its bases; other
        // types throw InvalidCastException. It returns null when no state is active.
        return (T)(object)CurActiveState;
    }

    /// <summary>
    /// 获取当前状态
    /// </summary>
    /// <returns>The current state.</returns>
    public SlotMachineState GetCurState()
    {
        return CurActiveState;
    }

    /// <summary>
    /// 当前激活状态的名字是对比目标名字
    /// </summary>
    /// <param name="stateName"></param>
    /// <returns></returns>
    public bool IsInState(string stateName)
    {
        // The name match is exact and ordinal; false when no state is active.
        if (CurActiveState != null && CurActiveState.StateName.Equals(stateName))
        {
            return true;
        }
        return false;
    }

}
