// Stand-in for the Unity engine (UnityEngine.Experimental.Director playables): held values only. A
// graph holds its playables, their connections, weights and speeds, and whether it plays; clips are
// art, so nothing is posed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Experimental.Director
{
    public struct PlayableGraph
    {
        internal sealed class Data
        {
            public bool playing;
            public bool destroyed;
            public readonly List<PlayableHandle.Data> playables = new List<PlayableHandle.Data>();
            public readonly List<AnimationPlayableOutput.Data> outputs = new List<AnimationPlayableOutput.Data>();
        }

        readonly Data data;

        PlayableGraph(Data data)
        {
            this.data = data;
        }

        public static PlayableGraph CreateGraph()
        {
            return new PlayableGraph(new Data());
        }

        internal bool IsValid()
        {
            return data != null && !data.destroyed;
        }

        public AnimationPlayableOutput CreateAnimationOutput(string name, Animator target)
        {
            var output = new AnimationPlayableOutput.Data { name = name, target = target };
            Valid().outputs.Add(output);
            return new AnimationPlayableOutput(output);
        }

        public PlayableHandle CreateAnimationMixerPlayable(int inputCount)
        {
            return Add(new PlayableHandle.Data(data, null, inputCount));
        }

        public PlayableHandle CreateAnimationClipPlayable(AnimationClip clip)
        {
            return Add(new PlayableHandle.Data(data, clip, 0));
        }

        PlayableHandle Add(PlayableHandle.Data playable)
        {
            Valid().playables.Add(playable);
            return new PlayableHandle(playable);
        }

        /// <summary>Feeds source's output into an input port of destination; false if that port is taken or missing.</summary>
        public bool Connect(PlayableHandle source, int sourceOutputPort, PlayableHandle destination, int destinationInputPort)
        {
            Valid();
            var inputs = destination.Checked().inputs;
            if (source.Checked().graph != data || destination.Checked().graph != data) throw new ArgumentException("Both playables must belong to this graph.");
            if (sourceOutputPort != 0 || destinationInputPort < 0 || destinationInputPort >= inputs.Length || inputs[destinationInputPort] != null) return false;
            inputs[destinationInputPort] = source.Checked();
            return true;
        }

        public void Disconnect(PlayableHandle playable, int inputPort)
        {
            Valid();
            var inputs = playable.Checked().inputs;
            if (inputPort >= 0 && inputPort < inputs.Length) inputs[inputPort] = null;
        }

        public void Play()
        {
            // Only sets the playing flag, whereas Play on a Unity graph starts evaluating it every
            // frame and advancing its playables' time at their speed.
            Valid().playing = true;
        }

        public void Destroy()
        {
            Valid().destroyed = true;
        }

        Data Valid()
        {
            if (!IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid: it was never created or has been destroyed.");
            return data;
        }
    }

    public struct PlayableHandle
    {
        internal sealed class Data
        {
            public readonly PlayableGraph.Data graph;
            public readonly AnimationClip clip;
            public readonly Data[] inputs;
            public readonly float[] weights;
            public double speed = 1.0;

            public Data(PlayableGraph.Data graph, AnimationClip clip, int inputCount)
            {
                this.graph = graph;
                this.clip = clip;
                inputs = new Data[inputCount];
                weights = new float[inputCount];
            }
        }

        readonly Data data;

        internal PlayableHandle(Data data)
        {
            this.data = data;
        }

        internal bool IsValid()
        {
            return data != null && !data.graph.destroyed;
        }

        public int inputCount
        {
            get { return Checked().inputs.Length; }
        }

        public double speed
        {
            get { return Checked().speed; }
            set { Checked().speed = value; }
        }

        public void SetInputWeight(int inputIndex, float weight)
        {
            var weights = Checked().weights;
            if (inputIndex < 0 || inputIndex >= weights.Length) throw new ArgumentOutOfRangeException("inputIndex");
            weights[inputIndex] = weight;
        }

        internal Data Checked()
        {
            if (!IsValid()) throw new InvalidOperationException("The PlayableHandle is invalid.");
            return data;
        }
    }

    public struct AnimationPlayableOutput
    {
        internal sealed class Data
        {
            public string name;
            public Animator target;
            public PlayableHandle source;
        }

        readonly Data data;

        internal AnimationPlayableOutput(Data data)
        {
            this.data = data;
        }

        public PlayableHandle sourcePlayable
        {
            get { return data.source; }
            set { data.source = value; }
        }
    }
}
