/*
 * Stand-in for Unity's object model: Object (null once destroyed), GameObject, Component,
 * Behaviour, MonoBehaviour, Transform and RectTransform, with the lifecycle that Engine runs
 * (Awake/OnEnable on activation, Start before the first Update, OnDisable/OnDestroy).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId = 1;
        readonly int _id = System.Threading.Interlocked.Increment(ref _nextId);
        string _name = "";
        internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }


        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);
        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object ? this == (Object)other : other == null && IsNull(this);
        public override int GetHashCode() => _id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Cloner.Clone(original, parent, instantiateInWorldSpace);

        /// <summary>Destroys at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj) => Engine.DestroyLater(obj);
        /// <summary>
        /// The delay t is ignored in this stub, so the object goes at the end of the current frame,
        /// as with Destroy(obj); Unity waits t seconds before destroying it.
        /// </summary>
        public static void Destroy(Object obj, float t) => Engine.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).OfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public virtual Transform transform => _gameObject?.transform;

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _keepOnLoad;
        /// <summary>A prefab asset: outside the scene, never awakened, cloned by Instantiate.</summary>
        internal bool _isAsset;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _isAsset = Engine.CreatingAsset;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Register(this);
            foreach (Type type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform))
                    AddComponent(type);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;

        /// <summary>
        /// This stub accepts any string as a tag. Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public bool CompareTag(string tag) => _tag == tag;
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf) return false;
                Transform parent = _transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            Engine.ActivationChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (needed != null && GetComponent(needed) == null)
                        AddComponent(needed);
            if (componentType == typeof(RectTransform))
                return EnsureRectTransform();
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(componentType) || componentType == typeof(Canvas))
                EnsureRectTransform();
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        /// <summary>UI components turn the Transform into a RectTransform, keeping its place.</summary>
        internal RectTransform EnsureRectTransform()
        {
            RectTransform rect = _transform as RectTransform;
            if (rect != null) return rect;
            rect = new RectTransform();
            rect._gameObject = this;
            _transform.ReplaceWith(rect);
            _components[_components.IndexOf(_transform)] = rect;
            _transform = rect;
            return rect;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go._components.OfType<T>());
            foreach (Transform child in go._transform._children.ToList())
                Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>
        /// In this stub the walk also returns components found on inactive GameObjects. Unity's
        /// GetComponentInParent without includeInactive skips inactive ones.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.SceneObjects().Where(go => go.activeInHierarchy && go._tag == tag).ToArray();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public override Transform transform => this;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public int GetSiblingIndex() => _parent == null ? Engine.RootIndex(this) : _parent._children.IndexOf(this);

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this);
            _parent = parent;
            if (parent != null) parent._children.Add(this);
            // Only world position and rotation are restored here. Unity's worldPositionStays also
            // keeps the world scale, while this stub leaves the old local scale under the new
            // parent.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Engine.ParentChanged(gameObject, wasActive);
        }

        /// <summary>Finds a descendant by a path of names joined by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current._children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        internal void ReplaceWith(Transform other)
        {
            other._parent = _parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = other;
            foreach (Transform child in _children)
            {
                child._parent = other;
                other._children.Add(child);
            }
            other._localPosition = _localPosition;
            other._localRotation = _localRotation;
            other._localScale = _localScale;
            _children.Clear();
        }

        public virtual Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }
    }

    /// <summary>
    /// Rect layout as Unity computes it: the rect's size is the parent's size times the anchors'
    /// span plus sizeDelta; the pivot sits at anchoredPosition from the anchors' reference point. A
    /// RectTransform without a RectTransform parent lays out in the screen.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _anchoredPosition;
        Vector2 _sizeDelta = new Vector2(100, 100);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
        public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

        Rect ParentRect()
        {
            RectTransform parentRect = _parent as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0, 0, Screen.width, Screen.height);
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect().size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            return parentRect.position + Vector2.Scale(parentRect.size, (_anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot)));
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference() + _anchoredPosition;
                return new Vector3(p.x, p.y, _localPosition.z);
            }
            set
            {
                _anchoredPosition = (Vector2)value - AnchorReference();
                _localPosition = new Vector3(0, 0, value.z);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    /// <summary>Instantiate: clones a GameObject hierarchy with its components and their serialized fields, references inside the clone pointing at the clone.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // This stub throws for anything other than a GameObject or a Component. Unity's
            // Instantiate also clones other Objects, such as ScriptableObjects.
            if (source == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (Engine.LoadingScope())
            {
                copy = CloneObjects(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopySerialized(pair.Key, pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy._isAsset = false;
                // At this point the copy has the source's local position and rotation and no
                // parent. With a null parent, or with worldSpace set, it therefore keeps those
                // local values as its world placement. Unity places such a clone at the source's
                // world position and rotation.
                copy.transform.SetParent(parent, worldSpace);
            }
            Engine.Awaken(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            bool rect = source.transform is RectTransform;
            var copy = new GameObject(source.name, rect ? new[] { typeof(RectTransform) } : new Type[0]);
            copy._activeSelf = source._activeSelf;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            CopyTransform(source.transform, copy.transform);
            foreach (Component component in source._components)
            {
                if (component is Transform) continue;
                Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone._gameObject = copy;
                copy._components.Add(clone);
                map[component] = clone;
                if (component is Behaviour) ((Behaviour)clone).enabled = ((Behaviour)component).enabled;
            }
            foreach (Transform child in source.transform._children)
                CloneObjects(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            RectTransform a = from as RectTransform, b = to as RectTransform;
            if (a != null)
            {
                b.anchorMin = a.anchorMin;
                b.anchorMax = a.anchorMax;
                b.anchoredPosition = a.anchoredPosition;
                b.sizeDelta = a.sizeDelta;
                b.pivot = a.pivot;
                b._localPosition = a._localPosition;
            }
            else
                to.localPosition = from.localPosition;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Object).Assembly))
                        yield return f;
        }

        static void CopySerialized(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(MonoBehaviour) || f.DeclaringType == typeof(Behaviour))
                    continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            Object unityObject = value as Object;
            if (unityObject != null) return map.TryGetValue(unityObject, out Object mapped) ? mapped : value;
            // This stub copies delegate fields and retargets them at the clone. Unity's
            // Instantiate does not serialize plain delegate fields, so a clone there keeps their
            // initial values instead.
            Delegate d = value as Delegate;
            if (d != null)
            {
                Object target = d.Target as Object;
                return target != null && map.ContainsKey(target) ? Delegate.CreateDelegate(d.GetType(), map[target], d.Method) : d;
            }
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) array.SetValue(CopyValue(source.GetValue(i), map), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (type.IsValueType || !type.IsSerializable) return value;
            object copy = Activator.CreateInstance(type, true);
            CopySerialized(value, copy, map);
            return copy;
        }
    }
}
