// Stand-in for EZ Game Saver's SaveGameManager: the registry of GameDataSavers, the ids (GUIDs) of GameObjects, and the saved references resolved after a load.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// An object's id is its GameDataSaver's ObjGUID when it has one, else a GUID hashed from its hierarchy path
// ("Root/Child", "#n" added for a duplicate), so the same scene gives the same ids on every run.
// References read by GameDataSaver.Load are queued (Load writes null into the member right after) and
// assigned by ResolveReferences: at the end of SaveGameMaster.Load and every LateUpdate, once the
// referenced object exists.
public class SaveGameManager : MonoBehaviour
{
    class PendingRef
    {
        public MemberInfo member;
        public object target;
        public EZReferenceID id;
        public int index;
    }

    static SaveGameManager _instance;
    readonly List<GameDataSaver> savers = new List<GameDataSaver>();
    readonly Dictionary<Guid, GameObject> ids = new Dictionary<Guid, GameObject>();
    readonly List<PendingRef> pending = new List<PendingRef>();

    public static SaveGameManager instance
    {
        get
        {
            if(_instance == null)
                _instance = (SaveGameManager)FindObjectOfType(typeof(SaveGameManager));
            if(_instance == null)
            {
                GameObject go = new GameObject("SaveGameManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SaveGameManager>();
            }
            return _instance;
        }
    }

    // The live registered savers in save order.
    public List<GameDataSaver> Savers
    {
        get
        {
            savers.RemoveAll(s => s == null);
            List<GameDataSaver> sorted = new List<GameDataSaver>(savers);
            sorted.Sort((a, b) => a.saveOrder != b.saveOrder ? a.saveOrder.CompareTo(b.saveOrder) : savers.IndexOf(a).CompareTo(savers.IndexOf(b)));
            return sorted;
        }
    }

    public int PendingReferenceCount
    {
        get { return pending.Count; }
    }

    // Registers a saver and gives its object an id; returns its position in the registry (from 1), used as a save order.
    public int AddSaveObject(GameDataSaver saver)
    {
        savers.RemoveAll(s => s == null);
        if(!savers.Contains(saver))
            savers.Add(saver);
        GuidOf(saver.gameObject);
        return savers.IndexOf(saver) + 1;
    }

    public EZReferenceID GetGOEZRef(GameObject go)
    {
        if(go == null)
            return new EZReferenceID();
        return new EZReferenceID(GuidOf(go), 0);
    }

    public EZReferenceID GetComponentEZRef(Component c)
    {
        if(c == null)
            return new EZReferenceID();
        Component[] all = c.gameObject.GetComponents(typeof(Component));
        return new EZReferenceID(GuidOf(c.gameObject), Array.IndexOf(all, c) + 1);
    }

    public void AddEZRef(FieldInfo field, EZReferenceID id, object target)
    {
        Queue(field, id, target, -1);
    }

    public void AddEZRef(PropertyInfo prop, EZReferenceID id, object target)
    {
        Queue(prop, id, target, -1);
    }

    // member is the FieldInfo or PropertyInfo of an array; element i is set from refs[i].
    public void AddEZRefArray(object member, string[] refs, object target)
    {
        for(int i = 0; i < refs.Length; ++i)
            Queue((MemberInfo)member, new EZReferenceID(refs[i]), target, i);
    }

    void Queue(MemberInfo member, EZReferenceID id, object target, int index)
    {
        if(member != null && target != null && id.objGUID != Guid.Empty && id.componentIndex >= 0)
            pending.Add(new PendingRef { member = member, target = target, id = id, index = index });
    }

    void LateUpdate()
    {
        ResolveReferences();
    }

    // Assigns every queued reference whose object exists; a reference whose owner is gone, or that can no
    // longer fit its member, is dropped; the others wait.
    public void ResolveReferences()
    {
        for(int i = pending.Count - 1; i >= 0; --i)
        {
            if(Resolve(pending[i]))
                pending.RemoveAt(i);
        }
    }

    bool Resolve(PendingRef p)
    {
        if(p.target is UnityEngine.Object && (UnityEngine.Object)p.target == null)
            return true;
        GameObject go = FindById(p.id.objGUID);
        if(go == null)
            return false;
        object value = go;
        if(p.id.componentIndex > 0)
        {
            Component[] all = go.GetComponents(typeof(Component));
            if(p.id.componentIndex > all.Length)
                return true;
            value = all[p.id.componentIndex - 1];
        }
        FieldInfo field = p.member as FieldInfo;
        PropertyInfo prop = p.member as PropertyInfo;
        Type type = field != null ? field.FieldType : prop.PropertyType;
        Array array = null;
        if(p.index >= 0)
        {
            array = (field != null ? field.GetValue(p.target) : prop.GetValue(p.target, null)) as Array;
            if(array == null || p.index >= array.Length)
                return true;
            type = array.GetType().GetElementType();
        }
        if(!type.IsInstanceOfType(value))
        {
            if(value is Component && type == typeof(GameObject))
                value = ((Component)value).gameObject;
            else if(value is GameObject && typeof(Component).IsAssignableFrom(type))
                value = ((GameObject)value).GetComponent(type);
            if(value == null || !type.IsInstanceOfType(value))
                return true;
        }
        if(array != null)
            array.SetValue(value, p.index);
        else if(field != null)
            field.SetValue(p.target, value);
        else
            prop.SetValue(p.target, value, null);
        return true;
    }

    // The id of an object, given now if it has none.
    public Guid GuidOf(GameObject go)
    {
        GameDataSaver saver = go.GetComponent<GameDataSaver>();
        if(saver != null && saver.ObjGUID != Guid.Empty)
            return saver.ObjGUID;
        Guid guid = Guid.Empty;
        foreach(KeyValuePair<Guid, GameObject> entry in ids)
        {
            if(entry.Value == go)
                guid = entry.Key;
        }
        if(guid == Guid.Empty)
        {
            string path = PathOf(go);
            for(int n = 0; guid == Guid.Empty || Known(guid) != null; ++n)
                guid = HashId(n == 0 ? path : path + "#" + n);
            ids[guid] = go;
        }
        if(saver != null)
            saver.ObjGUID = guid;
        return guid;
    }

    // The live object with this id, searching the registry and then every object in the scene.
    public GameObject FindById(Guid guid)
    {
        GameObject go = Known(guid);
        if(go != null)
            return go;
        foreach(GameObject candidate in FindObjectsOfType(typeof(GameObject)))
        {
            GameDataSaver saver = candidate.GetComponent<GameDataSaver>();
            if(saver != null && saver.ObjGUID != Guid.Empty)
            {
                if(saver.ObjGUID == guid)
                    return candidate;
            }
            else if(HashId(PathOf(candidate)) == guid && GuidOf(candidate) == guid)
                return candidate;
        }
        return null;
    }

    GameObject Known(Guid guid)
    {
        savers.RemoveAll(s => s == null);
        foreach(GameDataSaver s in savers)
        {
            if(s.ObjGUID == guid)
                return s.gameObject;
        }
        GameObject go;
        if(ids.TryGetValue(guid, out go))
        {
            if(go != null)
                return go;
            ids.Remove(guid);
        }
        return null;
    }

    static string PathOf(GameObject go)
    {
        string path = go.name;
        for(Transform t = go.transform.parent; t != null; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }

    static Guid HashId(string path)
    {
        using(MD5 md5 = MD5.Create())
            return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(path)));
    }
}
