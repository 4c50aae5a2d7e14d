using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;

namespace SysaLix.EVSCore.ScriptLua
{
    /// <summary>
    /// The data that Lua scripts read and write. The project's node tree (tools, their values and
    /// the project variables) is kept once; the values of a part are kept per sequence key (the
    /// sequence number as text), so that parts in process at the same time do not mix. A node
    /// looked up for a sequence falls back to the project's node when the part has no value of its own.
    /// </summary>
    public static class EVSDataMgr
    {
        /// <summary>
        /// Suffix of the node that holds a tool's NG result, e.g. "T101.NG".
        /// </summary>
        private const string NgNodeSuffix = "NG";

        /// <summary>
        /// Values of this many parts are kept; the oldest part's values go when a new part comes.
        /// </summary>
        private const int MaxSequenceCount = 500;

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, EVSMathLuaData> _nodes = new Dictionary<string, EVSMathLuaData>();
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, EVSMathLuaData>> _sequenceNodes = new ConcurrentDictionary<string, ConcurrentDictionary<string, EVSMathLuaData>>();
        private static readonly ConcurrentQueue<string> _sequenceOrder = new ConcurrentQueue<string>();
        private static int _sort;

        /// <summary>
        /// Why the last SetAlgorithmLuaNode failed.
        /// </summary>
        public static string LastError { get; private set; }

        /// <summary>
        /// True to write NG results to the output file as the text OK/NG rather than as True/False.
        /// </summary>
        public static bool TextValue4NgValueInFileOutput { get; set; }

        /// <summary>
        /// The node path of the part with the given sequence key; the project's node when the part
        /// has none; null when neither exists.
        /// </summary>
        public static EVSMathLuaData GetLuaNode(string path, string sequenceKey)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (sequenceKey != null && _sequenceNodes.TryGetValue(sequenceKey, out var nodes) && nodes.TryGetValue(path, out var node))
            {
                return node;
            }
            lock (_lock)
            {
                return _nodes.TryGetValue(path, out var projectNode) ? projectNode : null;
            }
        }

        /// <summary>
        /// Sets the value of a tool's node (e.g. "T101.ANS0") for a part. The node must exist in the
        /// project's tree; otherwise LastError says why and false is returned.
        /// </summary>
        public static bool SetAlgorithmLuaNode(string path, object value, string sequenceKey)
        {
            EVSMathLuaData projectNode;
            lock (_lock)
            {
                _nodes.TryGetValue(path ?? string.Empty, out projectNode);
            }
            if (projectNode == null)
            {
                LastError = $"Sequence：{sequenceKey}，变量：{path} 不存在";
                return false;
            }
            if (string.IsNullOrEmpty(sequenceKey))
            {
                LastError = $"变量：{path} 没有 Sequence";
                return false;
            }
            SetSequenceValue(projectNode, value, sequenceKey);
            return true;
        }

        /// <summary>
        /// Removes a node and every node below it from the project's tree.
        /// </summary>
        public static void RemoveLuaNode(string id)
        {
            lock (_lock)
            {
                var removed = new HashSet<string> { id };
                bool found = true;
                while (found)
                {
                    var children = _nodes.Values.Where(x => x.ParentId != null && removed.Contains(x.ParentId) && !removed.Contains(x.Id)).Select(x => x.Id).ToList();
                    found = children.Count > 0;
                    foreach (var child in children)
                    {
                        removed.Add(child);
                    }
                }
                foreach (var key in removed)
                {
                    _nodes.Remove(key);
                }
            }
        }

        /// <summary>
        /// Adds each tool to the project's tree: a node "T{Id}", and below it a node for each output
        /// property ("T{Id}.{Code}") and one for its NG result ("T{Id}.NG"). Existing nodes are replaced.
        /// </summary>
        public static void InitAlgorithmToolGlobalLuaVariable(IAlgorithmTool[] algorithmTools)
        {
            if (algorithmTools == null)
            {
                return;
            }
            lock (_lock)
            {
                foreach (var tool in algorithmTools.Where(x => x != null && !string.IsNullOrEmpty(x.Id)))
                {
                    string toolNodeId = ToolNodeId(tool);
                    AddNode(new EVSMathLuaData { Id = toolNodeId, Name = toolNodeId });
                    foreach (var property in tool.GetOutputProperties() ?? new Common.Property.OutputProperty[0])
                    {
                        AddNode(new EVSMathLuaData
                        {
                            Id = $"{toolNodeId}.{property.Code}",
                            Name = property.Name,
                            ParentId = toolNodeId,
                            IsOutputProperty = true,
                        });
                    }
                    AddNode(new EVSMathLuaData
                    {
                        Id = $"{toolNodeId}.{NgNodeSuffix}",
                        Name = $"{toolNodeId}.{NgNodeSuffix}",
                        ParentId = toolNodeId,
                        IsOutputProperty = true,
                    });
                }
            }
        }

        /// <summary>
        /// Adds the project's variables under the node named node; each variable is a node of its
        /// own name holding its value.
        /// </summary>
        public static void SetProjectLuaVariable(string node, AlgorithmVariable[] variables)
        {
            lock (_lock)
            {
                AddNode(new EVSMathLuaData { Id = node, Name = node });
                foreach (var variable in (variables ?? new AlgorithmVariable[0]).Where(x => x != null && !string.IsNullOrEmpty(x.Name)))
                {
                    AddNode(new EVSMathLuaData
                    {
                        Id = variable.Name,
                        Name = variable.Name,
                        ParentId = node,
                        Value = variable.Value,
                    });
                }
            }
        }

        /// <summary>
        /// The project's tree, each node once.
        /// </summary>
        public static List<EVSMathLuaData> GetDefaultLuaNodes()
        {
            lock (_lock)
            {
                return _nodes.Values.Select(x => x.Clone()).ToList();
            }
        }

        /// <summary>
        /// Before a calculation tool runs its script: adds the tool to the project's tree and puts
        /// the present results of the tools it depends on, and its own, into the values of its part.
        /// </summary>
        public static void SetAlgorithmToolLuaVariable(IAlgorithmTool algorithmTool)
        {
            if (algorithmTool == null)
            {
                return;
            }
            var tools = new List<IAlgorithmTool>();
            if (algorithmTool.AlgorithmToolsToDependOn != null)
            {
                tools.AddRange(algorithmTool.AlgorithmToolsToDependOn.Where(x => x != null));
            }
            tools.Add(algorithmTool);
            InitAlgorithmToolGlobalLuaVariable(tools.ToArray());

            string sequenceKey = algorithmTool.Sequence.ToString();
            foreach (var tool in tools)
            {
                SetAlgorithmToolValues(tool, sequenceKey, !ReferenceEquals(tool, algorithmTool));
            }
        }

        /// <summary>
        /// After a tool has run in detection: adds it to the project's tree and puts its results (its
        /// outputs and its NG result) into the values of its part, where the file and PLC outputs read them.
        /// </summary>
        public static void SetAlgorithmToolResult(IAlgorithmTool algorithmTool)
        {
            InitAlgorithmToolGlobalLuaVariable(new[] { algorithmTool });
            SetAlgorithmToolValues(algorithmTool, algorithmTool.Sequence.ToString(), true);
        }

        private static void SetAlgorithmToolValues(IAlgorithmTool tool, string sequenceKey, bool withNg)
        {
            string toolNodeId = ToolNodeId(tool);
            if (tool.OutputProperties != null)
            {
                // A null (nothing found, or not written by the script) replaces the part's old value.
                foreach (var output in tool.OutputProperties.Values.Where(x => x?.Property != null))
                {
                    SetAlgorithmLuaNode($"{toolNodeId}.{output.Property.Code}", output.Value, sequenceKey);
                }
            }
            if (withNg)
            {
                SetAlgorithmLuaNode($"{toolNodeId}.{NgNodeSuffix}", tool.IsNg, sequenceKey);
            }
        }

        /// <summary>
        /// After a calculation tool has run its script: copies the values the script wrote to the
        /// tool's nodes into the tool's output properties.
        /// </summary>
        public static void UpdateAlgorithmToolProperty(IAlgorithmTool algorithmTool)
        {
            if (algorithmTool?.OutputProperties == null)
            {
                return;
            }
            if (!_sequenceNodes.TryGetValue(algorithmTool.Sequence.ToString(), out var nodes))
            {
                return;
            }
            string toolNodeId = ToolNodeId(algorithmTool);
            foreach (var output in algorithmTool.OutputProperties.Values.Where(x => x?.Property != null))
            {
                if (nodes.TryGetValue($"{toolNodeId}.{output.Property.Code}", out var node) && node.Value != null)
                {
                    output.Value = node.Value;
                }
            }
        }

        private static string ToolNodeId(IAlgorithmTool tool)
        {
            return "T" + tool.Id;
        }

        private static void AddNode(EVSMathLuaData node)
        {
            if (_nodes.TryGetValue(node.Id, out var existing))
            {
                node.Sort = existing.Sort;
            }
            else
            {
                node.Sort = ++_sort;
            }
            _nodes[node.Id] = node;
        }

        private static void SetSequenceValue(EVSMathLuaData projectNode, object value, string sequenceKey)
        {
            var nodes = _sequenceNodes.GetOrAdd(sequenceKey, key =>
            {
                _sequenceOrder.Enqueue(key);
                return new ConcurrentDictionary<string, EVSMathLuaData>();
            });
            var node = projectNode.Clone();
            node.Value = value;
            nodes[node.Id] = node;

            while (_sequenceOrder.Count > MaxSequenceCount && _sequenceOrder.TryDequeue(out var oldest))
            {
                _sequenceNodes.TryRemove(oldest, out _);
            }
        }
    }
}
