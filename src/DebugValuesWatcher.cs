/*
 * Collects int, bool, float and Vector3 values from other objects, plus named callbacks, and draws
 * them in a scrollable debug panel. Each value can be stepped with minus and plus buttons or
 * toggled. Callers register through the static AddDebugValue and AddAction methods. These do
 * nothing outside a debug build or when the debug menu has no values watcher; otherwise they
 * append to that watcher instance's lists. Each GUI pass drops dead entries, draws actions as
 * buttons, and draws values through a per-type routine looked up in a static table that the static
 * constructor builds once.
 */
using System.Linq.Expressions;
using UnityEngine;

public class DebugValuesWatcher : ADebugWatcher
{
    private const float ValueNameWidth = 60;
    private const float ButtonWidth = 50;
    private const float ButtonHeight = 50;

    /// <summary>
    /// Pairs a pointer to a watched value with the amount one button press adds or subtracts. For
    /// int values the step is cast to int, so a step of 2.7 moves by 2 and a step of 0.5 moves by
    /// 0.
    /// </summary>
    public class DebugPointerDisplayer
    {
        public DebugPointer Pointer;
        public string Name = string.Empty;
        public float Step = 1;
    }

    public class ActionDisplayer
    {
        public System.Action Action;
        public string Name = string.Empty;
    }

    /// <summary>
    /// Signature shared by the per-type drawing routines, so the right one can be picked by the
    /// value's runtime type.
    /// </summary>
    private delegate void DisplayFunc(DebugPointerDisplayer displayer);

    /// <summary>
    /// Maps a value type to its drawing routine. It is filled once in the static constructor and
    /// only read afterwards, so all watcher instances share it.
    /// </summary>
    static private readonly System.Collections.Generic.Dictionary<System.Type, DisplayFunc> PairTypeDisplayFunc;
    private readonly System.Collections.Generic.List<DebugPointerDisplayer> DebugPointers = new System.Collections.Generic.List<DebugPointerDisplayer>();
    private readonly System.Collections.Generic.List<ActionDisplayer> ActionDisplayers = new System.Collections.Generic.List<ActionDisplayer>();

    /// <summary>
    /// Builds a displayer that is not yet registered, for the member that propertyExpression
    /// selects on parentInstance. Outside a debug build it returns null, so callers must check the
    /// result. Only types present in PairTypeDisplayFunc are ever drawn.
    /// </summary>
    static public DebugPointerDisplayer CreateDebugPointerDisplayer<TParent, TType>(object parentInstance, Expression<System.Func<TParent, TType>> propertyExpression, float step) where TType : struct
    {
        if (!Debug.isDebugBuild)
            return null;

        DebugPointerDisplayer pointerDisplayer = new DebugPointerDisplayer();
        DebugPointer pointer = new DebugPointer();
        pointer.InitValue(parentInstance, propertyExpression);
        pointerDisplayer.Pointer = pointer;
        pointerDisplayer.Step = step;

        return pointerDisplayer;
    }

    /// <summary>
    /// Adds a named button to the watcher that DebugMenu.Instance holds. Duplicates are not
    /// filtered, so adding one action twice shows two buttons.
    /// </summary>
    static public void AddAction(System.Action action, string name)
    {
        if(!Debug.isDebugBuild)
            return;

        DebugValuesWatcher watcher = DebugMenu.Instance.ValuesWatcher;
        if(watcher == null)
            return;

        ActionDisplayer newAction = new ActionDisplayer();
        newAction.Action = action;
        newAction.Name = name;
        watcher.ActionDisplayers.Add(newAction);
    }

    /// <summary>
    /// Creates a displayer and appends it to the shared watcher's value list. The null check covers
    /// CreateDebugPointerDisplayer's non-debug-build return.
    /// </summary>
    static public void AddDebugValue<TParent, TType>(object parentInstance, Expression<System.Func<TParent, TType>> propertyExpression, float step) where TType : struct
    {
        if (!Debug.isDebugBuild)
            return;

        DebugValuesWatcher watcher = DebugMenu.Instance.ValuesWatcher;
        if (watcher == null)
            return;

        DebugPointerDisplayer pointerDisplayer = CreateDebugPointerDisplayer(parentInstance, propertyExpression, step);
        if (pointerDisplayer != null)
            watcher.DebugPointers.Add(pointerDisplayer);
    }

    public override string Title
    {
        get { return "DEBUG VALUES"; }
    }

    private Vector2 scrollPos = Vector2.zero;
    protected override void OnDisplayGUI()
    {
        // OnUpdate also writes scrollPos from touch drags, so both the scroll view and touch input
        // move the same position.
        scrollPos = GUILayout.BeginScrollView(scrollPos);

        // Drops actions whose target is gone. Comparing ToString() to "null" also catches
        // destroyed Unity objects, whose managed reference is still non-null. Actions on static
        // methods have a null Target and no target to lose, so they are kept.
        ActionDisplayers.RemoveAll(x => x.Action == null || (x.Action.Target != null && x.Action.Target.ToString() == "null"));

        // Indexing rather than foreach means an action that registers another action while running
        // does not break the loop. The new entry is drawn later in the same pass.
        for(int i = 0; i < ActionDisplayers.Count; ++i)
        {
            DisplayAction(ActionDisplayers[i]);
        }

        // Entries whose pointer is no longer alive are removed before drawing, so their values are
        // not read.
        DebugPointers.RemoveAll(x => !x.Pointer.IsAlive);
        foreach (DebugPointerDisplayer pairValue in DebugPointers)
        {
            DisplayPointer(pairValue);
        }
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Turns a one-finger drag into vertical scrolling by adding the touch delta to scrollPos. Two
    /// or more touches are ignored.
    /// </summary>
    protected override void OnUpdate()
    {
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];

            if (touch.phase == TouchPhase.Moved)
            {
                scrollPos.y += touch.deltaPosition.y;
            }
        }
    }

    static private void DisplayAction(ActionDisplayer actionDisp)
    {
        bool pressed = GUILayout.Button(actionDisp.Name, GUILayout.MinHeight(ButtonHeight));
        if (pressed && actionDisp.Action != null)
            actionDisp.Action();
    }
    
    /// <summary>
    /// Draws a label, the value to one decimal and minus/plus buttons, and changes the caller's
    /// variable through ref. It opens no horizontal group, so the caller must wrap it. Example:
    /// 1.24 shows as "1.2", and a plus press with step 0.5 stores 1.74.
    /// </summary>
    static private void DisplayFloat(string name, ref float currValue, float step)
    {
        GUILayout.Label(name + " : ");
        GUILayout.Label(currValue.ToString("N1"));
        bool pressed = GUILayout.Button("-", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
        if (pressed)
            currValue -= step;

        pressed = GUILayout.Button("+", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
        if (pressed)
            currValue += step;
    }
    
    /// <summary>
    /// Casts Pointer.Value to int for the label and for both buttons, so only int values may be
    /// routed here. With step 5, a value of 12 becomes 7 or 17.
    /// </summary>
    static private void DisplayInt(DebugPointerDisplayer pointerDisplayer)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(pointerDisplayer.Pointer.ValueName + " : ");
        GUILayout.Label(((int)pointerDisplayer.Pointer.Value).ToString());
        bool pressed = GUILayout.Button("-", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
        if (pressed)
            pointerDisplayer.Pointer.Value = (int)pointerDisplayer.Pointer.Value - (int)pointerDisplayer.Step;

        pressed = GUILayout.Button("+", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
        if (pressed)
            pointerDisplayer.Pointer.Value = (int)pointerDisplayer.Pointer.Value + (int)pointerDisplayer.Step;
        GUILayout.EndHorizontal();
    }
    
    /// <summary>
    /// Same layout as the ref overload, but it writes back through Pointer.Value only on a button
    /// press.
    /// </summary>
    static private void DisplayFloat(DebugPointerDisplayer pointerDisplayer)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(pointerDisplayer.Pointer.ValueName + " : ");
        GUILayout.Label(((float)pointerDisplayer.Pointer.Value).ToString("N1"));
        bool pressed = GUILayout.Button("-", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
        if (pressed)
            pointerDisplayer.Pointer.Value = (float)pointerDisplayer.Pointer.Value - pointerDisplayer.Step;

        pressed = GUILayout.Button("+", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
        if (pressed)
            pointerDisplayer.Pointer.Value = (float)pointerDisplayer.Pointer.Value + pointerDisplayer.Step;
        GUILayout.EndHorizontal();
    }
    
    /// <summary>
    /// Assigns the toggle's result on every pass, changed or not. The current value's text is used
    /// as the toggle caption.
    /// </summary>
    static private void DisplayBool(DebugPointerDisplayer pointerDisplayer)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(pointerDisplayer.Pointer.ValueName + " : ");
        pointerDisplayer.Pointer.Value = GUILayout.Toggle((bool)pointerDisplayer.Pointer.Value, pointerDisplayer.Pointer.Value.ToString());
        GUILayout.EndHorizontal();
    }
    
    /// <summary>
    /// Copies the three components into locals, lets each row edit its own copy, then stores a new
    /// Vector3. This write happens on every pass, whether or not a button was pressed.
    /// </summary>
    static private void DisplayVector3(DebugPointerDisplayer pointerDisplayer)
    {
        GUILayout.Label(pointerDisplayer.Pointer.ValueName + " : ");
        float valX = ((Vector3)pointerDisplayer.Pointer.Value).x;
        float valY = ((Vector3)pointerDisplayer.Pointer.Value).y;
        float valZ = ((Vector3)pointerDisplayer.Pointer.Value).z;
        GUILayout.BeginHorizontal();
        DisplayFloat("X", ref valX, pointerDisplayer.Step);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        DisplayFloat("Y", ref valY, pointerDisplayer.Step);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        DisplayFloat("Z", ref valZ, pointerDisplayer.Step);
        GUILayout.EndHorizontal();

        pointerDisplayer.Pointer.Value = new Vector3(valX, valY, valZ);
    }

    /// <summary>
    /// Looks up the routine by the pointer's ValueType. A type missing from the table draws nothing
    /// and raises no error.
    /// </summary>
    static private void DisplayPointer(DebugPointerDisplayer pointerDisplayer)
    {
        System.Type handledType = pointerDisplayer.Pointer.ValueType;
        if (PairTypeDisplayFunc.ContainsKey(handledType))
            PairTypeDisplayFunc[handledType](pointerDisplayer);
    }

    /// <summary>
    /// Fills a local dictionary and assigns the readonly field only once it is complete. The float
    /// entry binds to the DisplayFloat overload that takes a DebugPointerDisplayer, the only one
    /// matching DisplayFunc.
    /// </summary>
    static DebugValuesWatcher()
    {
        System.Collections.Generic.Dictionary<System.Type, DisplayFunc> pairTypeDisplayFunc = new System.Collections.Generic.Dictionary<System.Type, DisplayFunc>();
        pairTypeDisplayFunc.Add(typeof(int), DisplayInt);
        pairTypeDisplayFunc.Add(typeof(bool), DisplayBool);
        pairTypeDisplayFunc.Add(typeof(float), DisplayFloat);
        pairTypeDisplayFunc.Add(typeof(Vector3), DisplayVector3);
        PairTypeDisplayFunc = pairTypeDisplayFunc;
    }
}
