using System;

namespace BrariVan.Framework.Component
{
    /// <summary>
    /// How a component instance is deployed; a factory also names the implementation class
    /// it loads after this (Standard gives "...Standard").
    /// </summary>
    public enum ComponentInstanceType
    {
        StandardInstance,
        Standard
    }

    /// <summary>
    /// Describes a running component instance.
    /// </summary>
    [Serializable]
    public class InstanceInformation
    {
        private readonly string _name;
        private readonly ComponentInstanceType _instanceType;
        private readonly string _host;
        private readonly int _port;

        public InstanceInformation(string name, ComponentInstanceType instanceType, string host, int port)
        {
            _name = name;
            _instanceType = instanceType;
            _host = host;
            _port = port;
        }

        public string Name
        {
            get { return _name; }
        }

        public ComponentInstanceType InstanceType
        {
            get { return _instanceType; }
        }

        public string Host
        {
            get { return _host; }
        }

        public int Port
        {
            get { return _port; }
        }

        public override string ToString()
        {
            return _name + " (" + _instanceType + ") on " + _host + ":" + _port;
        }
    }

    /// <summary>
    /// Marks a class as a component of the product.
    /// </summary>
    public interface IComponent
    {
    }

    /// <summary>
    /// Marks a component that the framework manages.
    /// </summary>
    public interface IFrameworkComponent
    {
    }

    /// <summary>
    /// The name a component is known by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ComponentNameAttribute : Attribute
    {
        public ComponentNameAttribute(string name)
        {
        }
    }

    /// <summary>
    /// The kind of a component, e.g. "Component".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ComponentTypeAttribute : Attribute
    {
        public ComponentTypeAttribute(string type)
        {
        }
    }

    /// <summary>
    /// The kind of a component method, e.g. "visible" for one that callers reach.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public sealed class ComponentMethodTypeAttribute : Attribute
    {
        public ComponentMethodTypeAttribute(string methodType)
        {
        }
    }
}
