// Stand-in for the engine's Animator (UnityEngine): it holds its parameters, speed and the state
// last played; no clips exist here, so states do not advance on their own.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        // The state playing, not copied by Instantiate.
        [System.NonSerialized] string m_state;
        [System.NonSerialized] float m_stateTime;

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => m_parameters[name] = value;
        public void SetFloat(string name, float value) => m_parameters[name] = value;

        /// <summary>Enters a state; a normalized time below zero (the default) starts it from the beginning.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_state = stateName;
            m_stateTime = normalizedTime < 0 ? 0f : normalizedTime;
        }

        /// <summary>Without clips there is no blend: the state is entered at once.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1,
            float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer, normalizedTimeOffset);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(m_state, layerIndex, m_stateTime);
    }

    public struct AnimatorStateInfo
    {
        readonly string m_name, m_layer;

        internal AnimatorStateInfo(string name, int layer, float normalizedTime)
        {
            m_name = name;
            m_layer = layer <= 0 ? "Base Layer" : "Layer " + layer;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        /// <summary>Matches the state's name, or its full path "Layer.State".</summary>
        public bool IsName(string name) =>
            m_name != null && (name == m_name || name == m_layer + "." + m_name || name == m_name.Substring(m_name.LastIndexOf('.') + 1));
    }
}
