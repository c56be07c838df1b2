using UnityEngine;
using System.Reflection;
using System.Collections;
using System.Text;

// This component allows saving and loading of game data.
//     Any components which you wish to save and load must be put in this component's members list.
//     Code has not been written to preserve data of object which is inside a prefab at runtime and is not attached
//     to the prefab hierarchy. It should be fairly easy to write, however.
//     The strategy for restoring child objects via GUID will not work if 
//     there is more than one object of a given prefab in play. The strategy will have to be different in that case.
//     Although prefab child objects will not fully preserve their references via Ez Ref (because the proper implementation is not written),
//     they should preserve all other values.
[ExecuteInEditMode]
public class GameDataSaver: MonoBehaviour
{
    public int saveOrder = 0;
    private bool isDynamic = false;
    private string capturedName;
    private System.Guid objGUID = System.Guid.Empty;
    private int dynChildIndex = -1;
    private ArrayList children = new ArrayList();
    
    public SaveGameMaster.SAVE_TIER saveTier;
    public string tierKey;
    
    // All supported members to save and load are specified in the member lists    
    public ComponentMemberList[] members;
    public ComponentMemberFlags[] componentFlags;
    
    protected Object[] allComponents;    
    
    protected string keyBase;
    protected string keyComponentBase;
    protected string key;
    protected int memberIndex = 0;
    protected FieldInfo field;
    protected PropertyInfo prop;
    protected object componentRef;
    
    protected static readonly char[] strSeparator = new char[] { '^' };
    
    protected static ComponentMemberListComparer memberListComparer = new ComponentMemberListComparer();
    protected bool m_started = false;
    
    // The Awake function saves the object's name in case this object later tries to save its child objects.
    private void Awake()
    {   
        capturedName = gameObject.name;
        DetermineChildStatus();
    }
    
    [ExecuteInEditMode]
    public void Start()
    {   
        // Start is public and guarded by m_started, so a second call, for example a manual one
        // made before Unity's own, does nothing.
        if(m_started)
            return;
        
        m_started = true;
        
        // We need to give this object a save order    
        // The component only gets added to the save list if it is not a child object
        if( (saveOrder == 0) && Application.isEditor && (!Application.isPlaying) )
        {
            // If this is a child object, we do not add it to the save list
            if(dynChildIndex == -1)
                saveOrder = SaveGameManager.instance.AddSaveObject(this);
        }
        else if(dynChildIndex == -1)
            SaveGameManager.instance.AddSaveObject(this);
        
        if(Application.isEditor && (!Application.isPlaying) )
            BuildComponentFlagsList();
        
        // Profile and global values are restored at start-up only when no save game has been
        // loaded yet. Savegame-tier data waits for an explicit Load.
        if(!SaveGameMaster.saveGameLoaded)
        {
            if(saveTier == SaveGameMaster.SAVE_TIER.GLOBAL || saveTier == SaveGameMaster.SAVE_TIER.PROFILE)
                Load(SaveGameMaster.GetActiveProfile(), 0, string.Empty);
        }
    }
    
    // If this is a child object, strip out the (Clone) string when the object names are saved
    protected string StripCloneString()
    {
        // capturedName comes from Awake. The cut is at the last "(Clone)", so a name such as
        // "Crate(Clone)" is saved as "Crate". The name is written only when isDynamic is set.
        return capturedName.Substring(0, capturedName.LastIndexOf("(Clone)"));
    }
    
    // Check if this is a child object, and set the dynChildIndex data if it is 
    private void DetermineChildStatus()
    {
        Transform curr = transform.parent;
        while(curr != null)
        {
            // The walk stops at the nearest ancestor whose name ends in "(Clone)", meaning an
            // instantiated prefab root. That ancestor's GameDataSaver becomes the owner of this
            // saver's data.
            if(curr.name.EndsWith("(Clone)"))
            {
                break;
            }
            curr = curr.parent;
        }
        
        if(curr != null)
        {
            GameDataSaver parent = (GameDataSaver)curr.gameObject.GetComponent(typeof(GameDataSaver));
            if(parent == null)
            {
                Debug.LogError("For EZ Game Saver to save data of objects which are child objects inside a prefab, a GameDataSaver component must also be attached to the root object of the prefab.");
                // -2 marks a child whose instantiated root has no GameDataSaver. Start treats any
                // value other than -1 as a child, so this saver is never registered with the
                // manager and never saved through a parent either.
                dynChildIndex = -2;
            }
            else
                dynChildIndex = parent.AddChild(this);
        }
        else
            dynChildIndex = -1;
    }
    
    // Add a child to this object's list of children, returns the index of the child
    public int AddChild(GameDataSaver child)
    {
        children.Add(child);
        return children.Count - 1;
    }
    
    protected void GetAllComponents()
    {
        Component[] allComponentsStrongType;
        allComponentsStrongType = this.gameObject.GetComponents(typeof(Component));
        // Slot 0 is the GameObject itself and component i sits at slot i + 1.
        // ComponentMemberList.componentIndex stores these slot numbers, which is why
        // GetComponentIndex starts its search at 1.
        allComponents = new Object[allComponentsStrongType.Length + 1];
        
        // The first element in this array is always the object's main game object, not a component.
        // This is to preserve alterations to visibility, tag, and name, etc.
        allComponents[0] = this.gameObject;
        
        for(int i = 0; i < allComponentsStrongType.Length; ++i)
        {
           allComponents[i + 1] = allComponentsStrongType[i];
        }
    }
    
    // Return the index of the component, -1 if the component is not attached to this object
    public int GetComponentIndex(Component q)
    {
        if(allComponents == null)
            return -1;
        
        for(int i = 1; i < allComponents.Length; ++i)
        {
            if(allComponents[i] == q)
                return i;
        }
        
        return -1;
    }
    
    // Return the component for this object from its list of components.
    // This list is generated automatically from the GetAllComponents function.
    public object GetComponentAt(int index)
    {
        if(allComponents == null)
            return null;
        
        // Only the upper bound is checked. A negative index would throw.
        if(index >= allComponents.Length)
            return null;
 
        return allComponents[index];   
    }
    
    // Get the index of a ComponentMemberList item searching by the name of the component
    protected int GetMemberListIndex(string compName)
    {
        if(members == null)
            return -1;
        
        for(int i = 0; i < members.Length; ++i)
        {
            // Matching is by type name, so two components of the same type on one object resolve
            // to the same entry.
            if(members[i].name == compName)
                return i; // return the index
        }
        
        return -1; // not found
    }
    
    // Returns the index of the newly added element
    protected int AddComponentToMemberList(int compIndex)
    {
        ComponentMemberList[] temp = members;
        
        if(temp != null)
        {
            members = new ComponentMemberList[temp.Length + 1];
            for(int i = 0; i < temp.Length; ++i)
            {
                members[i] = temp[i];
            }
        }
        else
        {
            members = new ComponentMemberList[1];
        }
        
        members[members.Length - 1] = new ComponentMemberList();
        // The entry is named after the component's type name, which is the same key
        // GetMemberListIndex searches for.
        members[members.Length - 1].name = allComponents[compIndex].GetType().Name;
        members[members.Length - 1].componentIndex = compIndex;
        
        return members.Length-1;
    }
    
    protected void PruneMembersList()
    {
        ArrayList list = new ArrayList();
        
        if(members == null)
            return;
        
        for(int i = 0; i < members.Length; ++i)
        {
            if(!members[i].IsEmpty())
                list.Add(members[i]);
        }
        
        // Entries with no fields and no properties are dropped. Indices into members may shift
        // after this call.
        members = ((ComponentMemberList[])list.ToArray(typeof(ComponentMemberList))); 
        
    }
    
    // sort out any blank member lists
    protected void SortMemberList()
    {
        ArrayList list = new ArrayList();
        
        if(members == null)
            return;
        
        for(int i = 0; i < members.Length; ++i)
        {
            // If the component's member list is not empty, add it to the list.
            // There is no reason to save components with no members to save.
            if(!members[i].IsEmpty())
            {
                // The SortMembers() call sorts the member names alphabetically
                // This allows the Ez Ref system to work more efficiently by allowing Ez Refs to be added in the
                // correct order, ensuring proper functioning of the add/remove components functionality.
                // (If the Ez Refs are added in the wrong order, the Ez Refs may attach to the wrong element number)
                members[i].SortMembers();
                list.Add(members[i]);
            }
        }
        
        // Sort the member lists alphabetically
        // The alphabetical ordering allows the add/remove components functionality to work at runtime
        list.Sort(memberListComparer);
        
        members = ((ComponentMemberList[])list.ToArray(typeof(ComponentMemberList))); 
    }
    
    public void BuildComponentFlagsList()
    {
        GetAllComponents();
        // componentFlags is indexed in parallel with allComponents. The field and property flags
        // follow the order of GetFields() and GetProperties(), which the editor relies on when it
        // passes fieldIndex or propIndex back in.
        componentFlags = new ComponentMemberFlags[allComponents.Length];
        FieldInfo[] compFields;
        PropertyInfo[] compProperties;
                  
        for(int i = 0; i < allComponents.Length; ++i)
        {
            if(allComponents[i] == null)
                continue;
            
            compFields = allComponents[i].GetType().GetFields();
            compProperties = allComponents[i].GetType().GetProperties();

            componentFlags[i].fields = new bool[compFields.Length];
            componentFlags[i].properties = new bool[compProperties.Length];
            
            //If the members list doesn't contain the component at all, default all members to false.
            if(members == null)
                continue;

            if(members.Length < 0)
                continue;

            memberIndex = GetMemberListIndex(allComponents[i].GetType().Name);
            
            // If the component is not part of the list of components to save, just continue
            if(memberIndex < 0)
                continue;
            
            // Members that are not listed keep the false value the new bool arrays start with.
            if(members[memberIndex].IsEmpty())
                continue;
                    

            for(int j = 0; j < compFields.Length; ++j)
            {
                if(MiscUtil.FindStringInArray(compFields[j].Name, members[memberIndex].fields))
                    componentFlags[i].fields[j] = true;
                else
                    componentFlags[i].fields[j] = false;
            }
            
            for(int j = 0; j < compProperties.Length; ++j)
            {
                if(MiscUtil.FindStringInArray(compProperties[j].Name, members[memberIndex].properties))
                    componentFlags[i].properties[j] = true;
                else
                    componentFlags[i].properties[j] = false;
            }
        }
    }
    
    /// <summary>
    /// fieldIndex refers to the GetFields() order used when the flags were built, so
    /// BuildComponentFlagsList must have run first for the same components.
    /// </summary>
    public void UpdateFieldFromFlag(int compIndex, int fieldIndex)
    {
        if(componentFlags[compIndex].fields[fieldIndex] == true)
        {
            // Check if this component is already in the members list
            memberIndex = GetMemberListIndex(allComponents[compIndex].GetType().Name);
            
            // If the component is not in the members list, add it   
            if(memberIndex < 0)   
                memberIndex = AddComponentToMemberList(compIndex);
            
            // Setting a flag adds the member's name and creates the component entry if it is
            // missing.
            members[memberIndex].AddField(allComponents[compIndex].GetType().GetFields()[fieldIndex].Name);
        }
        else
        {
            // Find the component in the members list
            memberIndex = GetMemberListIndex(allComponents[compIndex].GetType().Name);
            if(memberIndex < 0)
                return; // The member isn't part of the list, don't do anything
            
            members[memberIndex].RemoveField(allComponents[compIndex].GetType().GetFields()[fieldIndex].Name);
            
            // Clearing a flag removes the name, and an entry left empty is then dropped.
            PruneMembersList();
        }
        
    }
    
    public void UpdatePropertyFromFlag(int compIndex, int propIndex)
    {
        if(componentFlags[compIndex].properties[propIndex] == true)
        {
            // Check if this component is already in the member list
            memberIndex = GetMemberListIndex(allComponents[compIndex].GetType().Name);
            
            // If the component is not in the members list, add it   
            if(memberIndex < 0)   
                memberIndex = AddComponentToMemberList(compIndex);
            
            members[memberIndex].AddProperty(allComponents[compIndex].GetType().GetProperties()[propIndex].Name);
        }
        else
        {
            // Find the component in the members list
            memberIndex = GetMemberListIndex(allComponents[compIndex].GetType().Name);
            if(memberIndex < 0)
                return; // The member isn't part of the list, don't do anything
            
            // Remove this member
            members[memberIndex].RemoveProperty(allComponents[compIndex].GetType().GetProperties()[propIndex].Name);
            
            // This mirrors UpdateFieldFromFlag: a component entry left empty after removal is
            // pruned.
            PruneMembersList();
        }
    }
    
    // string saveName is equivalent to SaveGame.activeSaveName for savegame saving
    // int saveNum is equal to SaveGame.activeSaveNum for savegame saving
    public void Save(string saveName, int saveNum, string objID)
    {
        if(allComponents == null)
            GetAllComponents();
        
        if(members == null)
            return;
        
        // Sorting happens before keys are built, so positions match what Load computes.
        SortMemberList();
        
        switch(saveTier)
        {
            case SaveGameMaster.SAVE_TIER.SAVEGAME:
                // Savegame keys are scoped by save name, slot and object ID. A child's objID
                // carries its parent's ID plus "_" and its index, for example "7_0".
                keyBase = saveName + "." + saveNum + "." + objID + ".";
                break;
            case SaveGameMaster.SAVE_TIER.PROFILE:
                // Profile keys ignore saveNum and objID, so two savers with the same tierKey under
                // one profile write to the same keys.
                keyBase = saveName + "." + tierKey + ".";
                SaveGameMaster.SetProfileTierKeyEntry(saveName, tierKey);
                break;
            case SaveGameMaster.SAVE_TIER.GLOBAL:
                // The "^" prefix uses the same character as strSeparator, so this is the global
                // tier's key namespace.
                keyBase = "^global." + tierKey + ".";
                SaveGameMaster.SetGlobalTierKeyEntry(tierKey);
                break;
        }
        
        if(isDynamic)
            GameSave.SetString(keyBase + "name", StripCloneString()); // Save the name of the prefab object that was instantiated
        // The GUID is written as 32 hex digits with no dashes (format "N"). Load parses it back
        // from that form.
        GameSave.SetString(keyBase + "ID", objGUID.ToString("N"));
        
        // Save all supported fields which have flags attached
        for(int i = 0; i < members.Length; ++i)
        {
            keyComponentBase = keyBase + i + ".";
            for(int j = 0; j < members[i].fields.Length; ++j)
            {
                field = allComponents[members[i].componentIndex].GetType().GetField(members[i].fields[j]);
                if(field == null)
                    continue;
                
                // Keys use the member's position within the sorted list, not its name. Renaming or
                // adding a member therefore shifts the keys of the members after it.
                key = keyComponentBase + "f" + j;
                
                if(field.FieldType.IsArray)
                    WriteArrayType(key, field.GetValue(allComponents[members[i].componentIndex]));
                else
                    WriteType(key, field.GetValue(allComponents[members[i].componentIndex]));
            }

            // Save all supported properties which have flags attached
            for(int j = 0; j < members[i].properties.Length; ++j)
            {
                prop = allComponents[members[i].componentIndex].GetType().GetProperty(members[i].properties[j]);
                if(prop == null)
                    continue;
                
                key = keyComponentBase + "p" + j;
                
                ParameterInfo[] param = prop.GetIndexParameters();
                // Indexed properties cannot be read without arguments and are skipped. Load does
                // not skip them.
                if(param.Length != 0)
                    continue;
                
                if(prop.PropertyType.IsArray)
                    WriteArrayType(key, prop.GetValue(allComponents[members[i].componentIndex], null));
                else
                    WriteType(key, prop.GetValue(allComponents[members[i].componentIndex], null));
            }
        }
        
        // Save any child objects of this game object
        for(int i = 0; i < children.Count; ++i)
        {
            ((GameDataSaver)children[i]).Save(saveName, saveNum, objID + "_" + i);
        }
    }
    
    // Called when the game is loaded
    public void Load(string saveName, int saveNum, string objID)
    {
        if(allComponents == null)
            GetAllComponents();

        SortMemberList();
        
        switch(saveTier)
        {
            case SaveGameMaster.SAVE_TIER.SAVEGAME:
                keyBase = saveName + "." + saveNum + "." + objID + ".";
                break;
            case SaveGameMaster.SAVE_TIER.PROFILE:
                keyBase = saveName + "." + tierKey + ".";
                break;
            case SaveGameMaster.SAVE_TIER.GLOBAL:
                keyBase = "^global." + tierKey + ".";
                break;
        }
        
        // A missing ID falls back to the empty GUID in the same "N" format, so the parse still
        // succeeds.
        objGUID = new System.Guid(GameSave.GetString(keyBase + "ID", System.Guid.Empty.ToString("N")));
        
        for(int i = 0; i < members.Length; ++i)
        {
            keyComponentBase = keyBase + i + ".";            
            for(int j = 0; j < members[i].fields.Length; ++j)
            {
                componentRef = allComponents[members[i].componentIndex];
                field = componentRef.GetType().GetField(members[i].fields[j]);
                if(field == null)
                    continue;
                
                key = keyComponentBase + "f" + j;

                if(field.FieldType.IsArray )
                    field.SetValue(allComponents[members[i].componentIndex], ReadArrayType(key, field.FieldType));
                else
                    field.SetValue(allComponents[members[i].componentIndex], ReadType(key, field.FieldType));
            }
            // field is cleared before the property loop. LoadEZRef and the EZRef array readers use
            // field != null to decide whether a field or a property is being filled.
            field = null;
            
            for(int j = 0; j < members[i].properties.Length; ++j)
            {
                // componentRef tells the EZRef readers which object instance the deferred
                // reference should be assigned on.
                componentRef = allComponents[members[i].componentIndex];
                prop = allComponents[members[i].componentIndex].GetType().GetProperty(members[i].properties[j]);
                if(prop == null)
                    continue;
 
                key = keyComponentBase + "p" + j;

                if(prop.PropertyType.IsArray)
                    prop.SetValue(allComponents[members[i].componentIndex], ReadArrayType(key, prop.PropertyType), null);
                else
                    prop.SetValue(allComponents[members[i].componentIndex], ReadType(key, prop.PropertyType), null);
            }
        }
        
        for(int i = 0; i < children.Count; ++i)
        {
            ((GameDataSaver)children[i]).Load(saveName, saveNum, objID + "_" + i);
        }
    }
    
    protected static void WriteArrayType(string k, object value)
    {        
        // The key is cleared first, so an array that is now null or empty does not keep the values
        // of an earlier save.
        GameSave.SetString(k, string.Empty);
        if(value is float[])
            WriteFloatArray(k, (float[])value);
        else if(value is System.Array && value.GetType().GetElementType().IsEnum)
            WriteEnumArray(k, (System.Array)value); // before int[], which an int-based enum array also passes
        else if(value is int[])
            WriteIntArray(k, (int[])value);
        else if(value is bool[])
            WriteBoolArray(k, (bool[])value);
        else if(value is string[])
            WriteStringArray(k, (string[])value);
        else if(value is Color[])
            WriteColorArray(k, (Color[])value);
        else if(value is Vector2[])
            WriteVector2Array(k, (Vector2[])value);
        else if(value is Vector3[])
            WriteVector3Array(k, (Vector3[])value);
        else if(value is Quaternion[])
            WriteQuaternionArray(k, (Quaternion[])value);
        else if(value is Component[])
            WriteEZRefArray(k, (Component[])value);
        else if(value is Transform[])
            WriteEZRefArray(k, (Component[])value);
        else if(value is GameObject[])
            WriteEZRefArray(k, (GameObject[])value);
    }
    
    // Key, object
    protected static void WriteType(string k, object value)
    {
        // Order matters: Enum is tested before string. Component is tested before Transform, so
        // the Transform branch is reached only if no Component match occurs.
        if(value is float)
            GameSave.SetFloat(k, (float)value);
        else if(value is int)
            GameSave.SetInt(k, (int)value);
        else if(value is System.Enum)
            GameSave.SetString(k, value.ToString());
        else if(value is bool)
            WriteBool(k, (bool)value);
        else if(value is string)
            GameSave.SetString(k, (string)value);
        else if(value is Color)
            WriteColor(k, (Color)value);
        else if(value is Vector2)
            WriteVector2(k, (Vector2)value);
        else if(value is Vector3)
            WriteVector3(k, (Vector3)value);
        else if(value is Quaternion)
            WriteQuaternion(k, (Quaternion)value);
        else if(value is Component)
            WriteEZRef(k, (Component)value);
        else if(value is Transform)
            WriteEZRef(k, (Component)value);
        else if(value is GameObject)
            WriteEZRef(k, (GameObject)value);
    }
    
    // Key, type
    protected object ReadType(string k, System.Type t)
    {
        if(t == typeof(float))
            return GameSave.GetFloat(k, 0f);
        else if(t == typeof(int))
            return GameSave.GetInt(k, 0);
        else if(t.IsEnum)
            return System.Enum.Parse(t, GameSave.GetString(k, string.Empty));
        else if(t == typeof(bool))
            return ReadBool(k);
        else if(t == typeof(string))
            return GameSave.GetString(k, string.Empty);
        else if(t == typeof(Color))
            return ReadColor(k);
        else if(t == typeof(Vector2))
            return ReadVector2(k);
        else if(t == typeof(Vector3))
            return ReadVector3(k);
        else if(t == typeof(Quaternion))
            return ReadQuaternion(k);
        else if(typeof(Component).IsAssignableFrom(t))
            return ReadEZRef(k);
        else if(t == typeof(Transform))
            return ReadEZRef(k);
        else if(t == typeof(GameObject))
            return ReadEZRef(k);
        
        // Unsupported types return null. SetValue then throws for value-type members and clears
        // reference-type members.
        return null;
    }
    
    // Key, type
    protected object ReadArrayType(string k, System.Type t)
    {
        // An array saved empty or never saved reads back empty; ReadIntArray gives null for it.
        if(t != typeof(int[]) && GameSave.GetString(k, string.Empty).Length == 0)
            return System.Array.CreateInstance(t.GetElementType(), 0);
        if(t == typeof(float[]))
            return ReadFloatArray(k);
        else if(t == typeof(int[]))
            return ReadIntArray(k);
        else if(t.GetElementType().IsEnum)
            return ReadEnumArray(t.GetElementType(), k);
        else if(t == typeof(bool[]))
            return ReadBoolArray(k);
        else if(t == typeof(string[]))
            return ReadStringArray(k);
        else if(t == typeof(Color[]))
            return ReadColorArray(k);
        else if(t == typeof(Vector2[]))
            return ReadVector2Array(k);
        else if(t == typeof(Vector3[]))
            return ReadVector3Array(k);
        else if(t == typeof(Quaternion[]))
            return ReadQuaternionArray(k);
        else if(t == typeof(Component[]))
            return ReadEZRefArrayComponent(k);
        else if(t == typeof(Transform[]))
            return ReadEZRefArrayComponent(k);
        else if(t == typeof(GameObject[]))
            return ReadEZRefArrayGO(k);
        
        return null;
    }
    
    protected static void WriteBool(string k, bool b)
    {
        // A bool is stored as 1 or 0. ReadBool treats only 1 as true, so a missing key reads back
        // as false.
        GameSave.SetInt(k, b == true ? 1 : 0);
    }
    
    // Key, value
    protected static void WriteColor(string k, Color c)
    {
        GameSave.SetString(k, ColorToString(c));
    }
    
    // Key, value
    protected static void WriteVector2(string k, Vector2 v)
    {
        GameSave.SetString(k, Vector2ToString(v));
    }
    
    // Key, value
    public static void WriteVector3(string k, Vector3 v)
    {
        GameSave.SetString(k, Vector3ToString(v));
    }
    
    // Key, value
    protected static void WriteQuaternion(string k, Quaternion q)
    {
        GameSave.SetString(k, QuaternionToString(q));
    }
    
    protected static void WriteEZRef(string k, GameObject o)
    {
        EZReferenceID ezRef = SaveGameManager.instance.GetGOEZRef(o);
        GameSave.SetString(k, ezRef.ToString());
    }
    
    protected static void WriteEZRef(string k, Component o)
    {
        EZReferenceID ezRef = SaveGameManager.instance.GetComponentEZRef(o);
        GameSave.SetString(k, ezRef.ToString());
    }
    
    /// <summary>
    /// A null or empty array writes nothing here; WriteArrayType clears the key before.
    /// </summary>
    protected static void WriteFloatArray(string k, float[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        if(a.Length > 0)
            sb.Append(a[0]);
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            sb.AppendFormat("\t{0}", a[i]);
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    public static void WriteIntArray(string k, int[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
        {
            // Unlike the other array writers, a null or empty int array overwrites the key with an
            // empty string. ReadIntArray maps that back to null.
            GameSave.SetString(k, string.Empty);
            return;
        }
        
        if(a.Length > 0)
            sb.Append(a[0]);
        else
        {
            GameSave.SetString(k, string.Empty);
            return;
        }
        
        for(int i = 1; i < a.Length; ++i)
        {
            sb.AppendFormat("\t{0}", a[i]);
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    protected static void WriteEnumArray(string k, System.Array a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        if(a.Length > 0)
            sb.Append(a.GetValue(0));
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            // Enum values are written by name and joined with '^', for example "Red^Blue".
            sb.AppendFormat("{0}{1}", strSeparator[0], a.GetValue(i));
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    protected static void WriteBoolArray(string k, bool[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        if(a.Length > 0)
            sb.Append(a[0]);
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            sb.AppendFormat("\t{0}", a[i]);
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    public static void WriteStringArray(string k, string[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        if(a.Length > 0)
            sb.Append(a[0]);
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            // Elements must not contain '^'. An element that does would be split into extra
            // entries on read.
            sb.AppendFormat("{0}{1}", strSeparator[0], a[i]);
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    protected static void WriteColorArray(string k, Color[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        if(a.Length > 0)
            sb.Append(ColorToString(a[0]));
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            sb.AppendFormat("{0}{1}", strSeparator[0], ColorToString(a[i]));
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    protected static void WriteVector2Array(string k, Vector2[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        if(a.Length > 0)
            sb.Append(Vector2ToString(a[0]));
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            sb.AppendFormat("{0}{1}", strSeparator[0], Vector2ToString(a[i]));
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    protected static void WriteVector3Array(string k, Vector3[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        if(a.Length > 0)
            sb.Append(Vector3ToString(a[0]));
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            sb.AppendFormat("{0}{1}", strSeparator[0], Vector3ToString(a[i]));
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    protected static void WriteQuaternionArray(string k, Quaternion[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        if(a.Length > 0)
            sb.Append(QuaternionToString(a[0]));
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            sb.AppendFormat("{0}{1}", strSeparator[0], QuaternionToString(a[i]));
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    protected static void WriteEZRefArray(string k, Component[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        EZReferenceID ezRef;
        if(a.Length > 0)
        {
            ezRef = SaveGameManager.instance.GetComponentEZRef(a[0]);
            sb.Append(ezRef.ToString());
        }
        else
            return;
        
        for(int i = 1; i < a.Length; ++i)
        {
            ezRef = SaveGameManager.instance.GetComponentEZRef(a[i]);
            sb.AppendFormat("{0}{1}", strSeparator[0], ezRef.ToString());
        }
        
        GameSave.SetString(k, sb.ToString());
    }
    
    protected static void WriteEZRefArray(string k, GameObject[] a)
    {
        StringBuilder sb = new StringBuilder();
        if(a == null)
            return;
        
        EZReferenceID ezRef;

        if(a.Length > 0)
        {
            ezRef = SaveGameManager.instance.GetGOEZRef(a[0]);
            sb.Append(ezRef.ToString());
        }
        
        for(int i = 1; i < a.Length; ++i)
        {
            ezRef = SaveGameManager.instance.GetGOEZRef(a[i]);
            sb.AppendFormat("{0}{1}", strSeparator[0], ezRef.ToString());
        }
        
        GameSave.SetString(k, sb.ToString());
    }

    
    protected static bool ReadBool(string k)
    {
        return GameSave.GetInt(k, 0) == 1 ? true : false;
    }
    
    protected static Color ReadColor(string k)
    {
        return ParseColor(GameSave.GetString(k, string.Empty));
    }
    
    protected static Vector2 ReadVector2(string k)
    {
        return ParseVector2(GameSave.GetString(k, string.Empty));
    }
   
    public static Vector3 ReadVector3(string k)
    {
        return ParseVector3(GameSave.GetString(k, string.Empty));
    }
    
    protected static Quaternion ReadQuaternion(string k)
    {
        return ParseQuaternion(GameSave.GetString(k, string.Empty));
    }
    
    // Load a value from an Ez Reference
    protected object ReadEZRef(string k)
    {
        return LoadEZRef(GameSave.GetString(k, string.Empty));
    }
    
    protected static float[] ReadFloatArray(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        // float.Parse uses the current culture, as does the string concatenation on the write side.
        string[] a = s.Split('\t');
        
        float[] v = new float[a.Length];
        
        for(int i = 0; i < v.Length; ++i)
        {
            v[i] = float.Parse(a[i]);
        }

        return v;
    }
    
    public static int[] ReadIntArray(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        // An empty string, whether missing or written for a null or empty array, is returned as
        // null rather than as an empty array.
        if(s == null || s.Length == 0)
            return null;
        
        string[] a = s.Split('\t');      
        int[] v = new int[a.Length];
        
        for(int i = 0; i < v.Length; ++i)
        {
            v[i] = int.Parse(a[i]);
        }

        return v;
    }
    
    protected static System.Array ReadEnumArray(System.Type type, string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        string[] a = s.Split(strSeparator);
        
        System.Array v = System.Array.CreateInstance(type, a.Length);
        
        for(int i = 0; i < v.Length; ++i)
        {
            v.SetValue(System.Enum.Parse(type, a[i]), i);
        }

        return v;
    }
    
    protected static bool[] ReadBoolArray(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        string[] a = s.Split('\t');
        
        bool[] v = new bool[a.Length];
        
        for(int i = 0; i < v.Length; ++i)
        {
            // bool.Parse accepts "True" and "False", which is the form AppendFormat writes.
            v[i] = bool.Parse(a[i]);
        }

        return v;
    }
    
    public static string[] ReadStringArray(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        // A missing key gives a one-element array holding the empty string, not an empty array.
        string[] a = s.Split(strSeparator);
       
        return a;
    }
    
    protected static Color[] ReadColorArray(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        string[] a = s.Split(strSeparator);
        
        Color[] v = new Color[a.Length];
        
        for(int i = 0; i < v.Length; ++i)
        {
            v[i] =  ParseColor(a[i]);
        }
        
        return v;
    }
    
    protected static Vector2[] ReadVector2Array(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        string[] a = s.Split(strSeparator);
        
        Vector2[] v = new Vector2[a.Length];
        
        for(int i = 0; i < v.Length; ++i)
        {
            v[i] =  ParseVector2(a[i]);
        }
        
        return v;
    }
    
    protected static Vector3[] ReadVector3Array(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        string[] a = s.Split(strSeparator);
        
        Vector3[] v = new Vector3[a.Length];
        
        for(int i = 0; i < v.Length; ++i)
        {
            v[i] =  ParseVector3(a[i]);
        }
        
        return v;
    }
    
    protected static Quaternion[] ReadQuaternionArray(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        string[] a = s.Split(strSeparator);
        
        Quaternion[] v = new Quaternion[a.Length];
        
        for(int i = 0; i < v.Length; ++i)
        {
            v[i] =  ParseQuaternion(a[i]);
        }
        
        return v;
    }
    
    protected Component[] ReadEZRefArrayComponent(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        string[] a = s.Split(strSeparator);
        
        // The array returned here holds only nulls. The real objects are filled in later by
        // SaveGameManager from the stored ids, using the field or property that is currently set
        // and componentRef.
        Component[] v = new Component[a.Length];
        
        SaveGameManager.instance.AddEZRefArray(field != null ? (object)field : (object)prop, a, componentRef);

        return v;
    }
    
    protected GameObject[] ReadEZRefArrayGO(string k)
    {
        string s = GameSave.GetString(k, string.Empty);
        string[] a = s.Split(strSeparator);
        
        GameObject[] v = new GameObject[a.Length];
        
        SaveGameManager.instance.AddEZRefArray(field != null ? (object)field : (object)prop, a, componentRef);

        return v;
    }

    protected static string ColorToString(Color c)
    {
        // This produces four tab-separated floats, for example "1\t0.5\t0\t1". ParseColor needs
        // exactly four parts.
        return c.r + "\t" + c.g + "\t" + c.b + "\t" + c.a;
    }
    
    protected static string Vector2ToString(Vector2 v)
    {
        return v.x + "\t" + v.y;
    }
    
    protected static string Vector3ToString(Vector3 v)
    {
        return v.x + "\t" + v.y + "\t" + v.z;
    }
    
    protected static string QuaternionToString(Quaternion q)
    {
        return q.x + "\t" + q.y + "\t" + q.z + "\t" + q.w;
    }
    
    protected static Color ParseColor(string s)
    {
        string[] a = s.Split('\t');
        // A wrong part count, including from a missing key, falls back to white rather than
        // throwing.
        if(a.Length != 4)
            return Color.white;
        Color c = new Color(float.Parse(a[0]), float.Parse(a[1]), float.Parse(a[2]), float.Parse(a[3]));
        return c;
    }
    
    protected static Vector2 ParseVector2(string s)
    {
        string[] a = s.Split('\t');
        if(a.Length != 2)
            return Vector2.zero;
        
        Vector2 v = new Vector2(float.Parse(a[0]), float.Parse(a[1]));
        return v;
    }
    
    public static Vector3 ParseVector3(string s)
    {
        string[] a = s.Split('\t');
        // A wrong part count falls back to Vector3.zero, so a missing key loads as the origin.
        if(a.Length != 3)
            return Vector3.zero;
        Vector3 v = new Vector3(float.Parse(a[0]), float.Parse(a[1]), float.Parse(a[2]));
        return v;
    }
    
    protected static Quaternion ParseQuaternion(string s)
    {
        string[] a = s.Split('\t');
        // A wrong part count falls back to the identity rotation.
        if(a.Length != 4)
            return Quaternion.identity;
        Quaternion q = new Quaternion(float.Parse(a[0]), float.Parse(a[1]), float.Parse(a[2]), float.Parse(a[3]));
        return q;
    }
    
    // Find out what component the Ez Ref refers to and assign it to the variable.
    protected object LoadEZRef(string data)
    {
        EZReferenceID ezRef = new EZReferenceID(data);

        // An empty GUID or a component index of -1 means no reference was stored, and the member
        // is set to null.
        if(ezRef.objGUID == System.Guid.Empty)
            return null;
        
        if(ezRef.componentIndex == -1)
            return null;
        
        if(field != null)
            SaveGameManager.instance.AddEZRef(field, ezRef, componentRef);
        else
            SaveGameManager.instance.AddEZRef(prop, ezRef, componentRef);
 
        // This always returns null. The reference is recorded with SaveGameManager and resolved
        // afterwards, so at this point the member is null.
        return null;
    }
    
    public string CapturedName
    {
        get { return capturedName; }
    }
    
    public bool IsDynamic
    {
        get { return isDynamic; }
        set { isDynamic = value; }
    }
    
    public System.Guid ObjGUID
    {
        get { return objGUID; }
        set
        {
            objGUID = value;
            for(int i = 0; i < children.Count; ++i)
            {
                // Children that have no GUID yet get a fresh one whenever the parent's GUID is
                // set. Children that already have one keep it.
                if(((GameDataSaver)children[i]).ObjGUID == System.Guid.Empty)
                    ((GameDataSaver)children[i]).ObjGUID = System.Guid.NewGuid();
            }

        }
    }
}
