// Stand-in for Xamarin.Forms.Xaml (package Xamarin.Forms): loads a view's embedded .xaml onto it at run time.
// Handles what the app's XAML uses: element types from the Forms namespace and clr-namespace xmlns, converted attribute values,
// event handlers, attached properties, property elements, content, x:Name, x:Key, x:TypeArguments, x:String, Resources with
// StaticResource, OnPlatform, OnIdiom, {Binding} and DataTemplate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Skip and Compile are 0 and 1 here, unlike Xamarin.Forms, where this is a flags enum with
    /// Skip 1 and Compile 2.
    /// </summary>
    public enum XamlCompilationOptions { Skip, Compile }

    /// <summary>
    /// Nothing reads this attribute in this stub, so every marked class is still parsed from its
    /// .xaml at run time, unlike Xamarin.Forms, where Compile has the build compile the XAML.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; }
    }

    public static class Extensions
    {
        static readonly Dictionary<Assembly, Dictionary<string, XElement>> xamlByClass = new Dictionary<Assembly, Dictionary<string, XElement>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            new XamlLoader(view, callingType).Load(FindXaml(callingType));
            return view;
        }

        // The embedded .xaml whose x:Class names the type.
        static XElement FindXaml(Type type)
        {
            lock (xamlByClass)
            {
                if (!xamlByClass.TryGetValue(type.Assembly, out var found))
                {
                    found = new Dictionary<string, XElement>();
                    foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                        using (var reader = new StreamReader(type.Assembly.GetManifestResourceStream(name)))
                        {
                            var root = XDocument.Parse(reader.ReadToEnd()).Root;
                            var xClass = (string)root.Attribute(XamlLoader.X + "Class");
                            if (xClass != null)
                                found[xClass] = root;
                        }
                    xamlByClass[type.Assembly] = found;
                }
                return found.TryGetValue(type.FullName, out var xaml) ? xaml : throw new InvalidOperationException("No embedded .xaml has x:Class=\"" + type.FullName + "\"");
            }
        }
    }

    sealed class XamlLoader
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";

        readonly object root;
        readonly Type callingType;
        readonly Dictionary<string, object> nameScope;
        readonly List<ResourceDictionary> resources;

        public XamlLoader(object root, Type callingType, List<ResourceDictionary> resources = null, Dictionary<string, object> nameScope = null)
        {
            this.root = root;
            this.callingType = callingType;
            this.resources = resources ?? new List<ResourceDictionary>();
            this.nameScope = nameScope ?? new Dictionary<string, object>();
        }

        public void Load(XElement xaml)
        {
            if (root is Element element)
                element.NameScope = nameScope;
            Populate(root, xaml);
        }

        object Create(XElement node)
        {
            if (node.Name.Namespace == X)
                return TypeConversion.FromString(node.Value, ResolveType(node, node.Name));
            var type = ResolveType(node, node.Name);
            if (type == typeof(DataTemplate))
            {
                var content = node.Elements().Single();
                var scope = resources.ToList();
                return new DataTemplate(() => new XamlLoader(root, callingType, scope, new Dictionary<string, object>()).Create(content));
            }
            var instance = Activator.CreateInstance(type);
            Populate(instance, node);
            return instance;
        }

        void Populate(object target, XElement node)
        {
            var pushed = 0;
            foreach (var propertyElement in node.Elements().Where(e => e.Name.LocalName.EndsWith(".Resources")))
            {
                var dictionary = target is VisualElement visual ? visual.Resources : new ResourceDictionary();
                resources.Add(dictionary);
                pushed++;
                foreach (var entry in propertyElement.Elements().SelectMany(e => ResolveType(e, e.Name) == typeof(ResourceDictionary) ? e.Elements() : new[] { e }))
                    dictionary[(string)entry.Attribute(X + "Key")] = Create(entry);
            }
            foreach (var attribute in node.Attributes().Where(a => !a.IsNamespaceDeclaration))
                SetAttribute(target, node, attribute);
            foreach (var child in node.Elements().Where(e => !e.Name.LocalName.EndsWith(".Resources")))
            {
                if (child.Name.LocalName.Contains("."))
                    SetPropertyElement(target, child);
                else
                    AddContent(target, Create(child));
            }
            if (!node.HasElements && !string.IsNullOrWhiteSpace(node.Value))
                AddContent(target, node.Value);
            resources.RemoveRange(resources.Count - pushed, pushed);
        }

        void SetAttribute(object target, XElement node, XAttribute attribute)
        {
            var name = attribute.Name;
            if (name.Namespace == X)
            {
                if (name.LocalName == "Name")
                {
                    nameScope[attribute.Value] = target;
                    if (target is Element element && element.StyleId == null)
                        element.StyleId = attribute.Value;
                }
                return;
            }
            if (name.LocalName.Contains("."))
            {
                var parts = name.LocalName.Split('.');
                var owner = ResolveType(node, node.GetDefaultNamespace() + parts[0]);
                var setter = owner.GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
                setter.Invoke(null, new[] { target, Value(attribute.Value, setter.GetParameters()[1].ParameterType, node) });
                return;
            }
            var eventInfo = target.GetType().GetEvent(name.LocalName);
            if (eventInfo != null)
            {
                var handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw new InvalidOperationException("No handler " + attribute.Value + " on " + root.GetType().Name);
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, root, handler));
                return;
            }
            var property = FindProperty(target.GetType(), name.LocalName);
            var text = attribute.Value.Trim();
            if (text.StartsWith("{Binding"))
            {
                // Only a bare path is taken: all text after {Binding becomes the path, so Path=,
                // Mode or Converter are not parsed as they are in Xamarin.Forms.
                var path = text.Substring("{Binding".Length).TrimEnd('}').Trim();
                ((BindableObject)target).SetBinding(property.Name, path);
                return;
            }
            property.SetValue(target, Value(attribute.Value, property.PropertyType, node));
        }

        void SetPropertyElement(object target, XElement propertyElement)
        {
            var property = FindProperty(target.GetType(), propertyElement.Name.LocalName.Split('.')[1]);
            var values = propertyElement.Elements().Select(Create).ToList();
            var current = property.GetValue(target);
            if (current is IList list && !(values.Count == 1 && property.PropertyType.IsInstanceOfType(values[0])))
                values.ForEach(value => list.Add(value));
            else
                property.SetValue(target, TypeConversion.Convert(Unwrap(values.Single(), property.PropertyType), property.PropertyType));
        }

        void AddContent(object target, object value)
        {
            var contentProperty = ((ContentPropertyAttribute)Attribute.GetCustomAttribute(target.GetType(), typeof(ContentPropertyAttribute), true))?.Name
                ?? throw new InvalidOperationException(target.GetType().Name + " takes no content");
            var property = FindProperty(target.GetType(), contentProperty);
            if (property.GetValue(target) is IList list && !(property.PropertyType == typeof(object)))
                list.Add(value);
            else
                property.SetValue(target, TypeConversion.Convert(Unwrap(value, property.PropertyType), property.PropertyType));
        }

        // An attribute's text: {StaticResource key}, or the text converted to the property's type.
        object Value(string text, Type type, XElement node)
        {
            text = text.Trim();
            if (text.StartsWith("{StaticResource"))
            {
                var key = text.Substring("{StaticResource".Length).TrimEnd('}').Trim();
                // Only dictionaries from the XAML being loaded are searched, unlike Xamarin.Forms,
                // which also falls back to the application's resources.
                var found = resources.LastOrDefault(r => r.ContainsKey(key)) ?? throw new InvalidOperationException("No resource " + key);
                return TypeConversion.Convert(Unwrap(found[key], type), type);
            }
            if (type == typeof(Type))
                return ResolveType(node, node.GetDefaultNamespace() + text);
            return TypeConversion.FromString(text, type);
        }

        // OnPlatform and OnIdiom give their value when assigned to a property of the value's type.
        static object Unwrap(object value, Type type)
        {
            while (value != null && !type.IsInstanceOfType(value) && value.GetType().IsGenericType
                && (value.GetType().GetGenericTypeDefinition() == typeof(OnPlatform<>) || value.GetType().GetGenericTypeDefinition() == typeof(OnIdiom<>)))
                value = value.GetType().GetMethod("op_Implicit").Invoke(null, new[] { value });
            return value;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            throw new InvalidOperationException("No property " + name + " on " + type.Name);
        }

        Type ResolveType(XElement node, XName name)
        {
            var typeArguments = (string)node.Attribute(X + "TypeArguments");
            if (name.Namespace == X)
                switch (name.LocalName)
                {
                    case "String": return typeof(string);
                    case "Double": return typeof(double);
                    default: throw new InvalidOperationException("Unknown x:" + name.LocalName);
                }
            Type type;
            // One type argument is assumed, so a comma-separated x:TypeArguments list, which
            // Xamarin.Forms accepts, is not split.
            var clrName = name.LocalName + (typeArguments != null && name == node.Name ? "`1" : "");
            if (name.Namespace == Forms || name.Namespace == XNamespace.None)
                type = typeof(Element).Assembly.GetType("Xamarin.Forms." + clrName);
            else
            {
                var parts = name.NamespaceName.Split(';');
                var ns = parts[0].Substring("clr-namespace:".Length);
                var assemblyName = parts.Length > 1 ? parts[1].Substring("assembly=".Length) : null;
                var assembly = assemblyName == null ? callingType.Assembly : Assembly.Load(new AssemblyName(assemblyName));
                type = assembly.GetType(ns + "." + clrName);
            }
            if (type == null)
                throw new InvalidOperationException("Unknown type " + name);
            if (type.IsGenericTypeDefinition)
            {
                var prefixed = typeArguments.Split(':');
                var argumentName = prefixed.Length == 2 ? node.GetNamespaceOfPrefix(prefixed[0]) + prefixed[1] : node.GetDefaultNamespace() + prefixed[0];
                type = type.MakeGenericType(ResolveType(new XElement("none"), argumentName));
            }
            return type;
        }
    }
}
