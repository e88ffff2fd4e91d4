// Stand-in for the Godot engine: the node tree, the scene tree's frames and input delivery, and
// the node types the scripts use. Members are the ones the scripts call, with Godot's names.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Godot
{
	public class GodotObject
	{
		internal bool freed;

		public static bool IsInstanceValid(GodotObject instance) => instance != null && !instance.freed;
	}

	public class Node : GodotObject
	{
		public string Name = "";
		internal Node parent;
		internal readonly List<Node> children = new List<Node>();
		internal SceneTree tree;
		internal bool readied;

		public virtual void _Ready() { }
		public virtual void _Process(double delta) { }
		public virtual void _Input(InputEvent @event) { }
		public virtual void _UnhandledInput(InputEvent @event) { }

		public SceneTree GetTree() => tree;
		public Node GetChild(int idx) => children[idx];
		public Collections.Array<Node> GetChildren() => new Collections.Array<Node>(children);

		public void AddChild(Node node)
		{
			node.parent = this;
			children.Add(node);
			tree?.Enter(node);
		}

		public T GetNode<T>(string path) where T : class
		{
			Node node = Find(path);
			if (node == null)
			{
				Console.Error.WriteLine($"ERROR: Node not found: \"{path}\" (relative to \"{Name}\").");
			}
			return (T)(object)node;
		}

		public T GetNodeOrNull<T>(string path) where T : class => Find(path) as T;

		// Absolute paths start at the root, which is named "root"; relative ones at this node.
		private Node Find(string path)
		{
			Node node = this;
			string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			int first = 0;
			if (path.StartsWith("/"))
			{
				node = tree?.Root;
				if (node == null || parts.Length == 0 || parts[0] != node.Name)
				{
					return null;
				}
				first = 1;
			}
			for (int i = first; i < parts.Length && node != null; i++)
			{
				node = node.children.Find(child => child.Name == parts[i]);
			}
			return node;
		}

		public void Free()
		{
			parent?.children.Remove(this);
			parent = null;
			foreach (Node node in Subtree())
			{
				node.freed = true;
				node.tree = null;
			}
		}

		public void QueueFree() => tree?.Defer(() => { if (!freed) Free(); });

		public void CallDeferred(string method) => tree?.Defer(() => GetType().GetMethod(method).Invoke(this, null));

		internal List<Node> Subtree()
		{
			List<Node> all = new List<Node> { this };
			foreach (Node child in children)
			{
				all.AddRange(child.Subtree());
			}
			return all;
		}
	}

	public class SceneTree
	{
		public Window Root { get; } = new Window { Name = "root" };
		private readonly List<Action> deferred = new List<Action>();

		internal void Defer(Action action) => deferred.Add(action);

		/// <summary>Brings the root and all that was added to it into the tree.</summary>
		public void Start() => Enter(Root);

		internal void Enter(Node node)
		{
			foreach (Node entered in node.Subtree())
			{
				entered.tree = this;
			}
			Ready(node);
		}

		// Children are readied before their parent. Like Godot, ready is looked up by name, so a
		// script's own "_ready" method is the one called when it declares one.
		private void Ready(Node node)
		{
			foreach (Node child in node.children.ToArray())
			{
				Ready(child);
			}
			if (node.readied || node.tree != this)
			{
				return;
			}
			node.readied = true;
			MethodInfo ready = node.GetType().GetMethod("_ready", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (ready != null)
			{
				ready.Invoke(node, null);
			}
			else
			{
				node._Ready();
			}
		}

		/// <summary>
		/// One frame. As in Godot, what input deferred is run before the frame's _Process calls,
		/// and what those defer, with the queued frees, at the end of the frame.
		/// </summary>
		public void Frame()
		{
			Flush();
			EachNode(node => node._Process(1.0 / 60));
			Flush();
		}

		private void Flush()
		{
			while (deferred.Count > 0)
			{
				Action action = deferred[0];
				deferred.RemoveAt(0);
				action();
			}
		}

		/// <summary>Delivers an event to every node's _Input, then to every _UnhandledInput.</summary>
		public void Input(InputEvent @event)
		{
			EachNode(node => node._Input(@event));
			EachNode(node => node._UnhandledInput(@event));
		}

		// Tree order; a node freed meanwhile is passed over.
		private void EachNode(Action<Node> action)
		{
			foreach (Node node in Root.Subtree())
			{
				if (node.tree == this)
				{
					action(node);
				}
			}
		}
	}

	public class Viewport : Node { }

	public class Window : Viewport { }

	public class CanvasItem : Node
	{
		public int ZIndex;
	}

	public class Node2D : CanvasItem
	{
		public Vector2 Position;
	}

	public class Camera2D : Node2D
	{
		public Vector2 Zoom = new Vector2(1, 1);
	}

	public class Control : CanvasItem
	{
		public Vector2 Position;
		public Vector2 Size;
		public Action MouseEntered;
		public Action MouseExited;
	}

	public class Button : Control
	{
		public string Text = "";
		public Action Pressed;
	}

	public class Label : Control
	{
		public string Text = "";
		public HorizontalAlignment HorizontalAlignment;
		public VerticalAlignment VerticalAlignment;
		public LabelSettings LabelSettings;
	}

	public class TextureRect : Control
	{
		public Texture2D Texture;
	}

	public enum HorizontalAlignment { Left, Center, Right, Fill }

	public enum VerticalAlignment { Top, Center, Bottom, Fill }
}

namespace Godot.Collections
{
	public class Array<T> : List<T>
	{
		public Array() { }
		public Array(IEnumerable<T> items) : base(items) { }
	}
}
