/*
 * Holds audio parameter values, either for the whole mixer (the master set) or for one object,
 * where an object set stores only the parameters it has overridden and reads everything else from
 * the master set. Each parameter's value lives in an Entry built from its definition in the master
 * bank. The typed setters and getters pass that entry's float Value by reference to the
 * definition, which does the conversion. Setters write only to this set's own dictionary and
 * create an override entry on first use, while getters search this set and then walk up to the
 * parent. Realtime and state parameters also carry a tween, run on the host MonoBehaviour, that
 * either fades the realtime value toward a target or moves a state blend from 0 to 1.
 */
using System;
using System.Collections.Generic;
using BeauRoutine;
using UnityEngine;

namespace Sylenor.Internal {
    public sealed class AudioParamSet : IAudioParamSet {
        #region Inner Classes

        /// <summary>
        /// Runtime record for one parameter. Value is the stored raw value that the definition
        /// reads and writes. RealtimeTarget is where a realtime fade is heading. StatePercent is
        /// the progress, from 0 to 1, of the latest state change. Transition is the handle of
        /// whichever tween is driving one of these.
        /// </summary>
        private class Entry {
            public Param Data;
            public float Value;
            public float RealtimeTarget;
            public float StatePercent;
            public Routine Transition;

            /// <summary>
            /// Fails when the bank has no parameter with this ID, and the entry is then unusable.
            /// Otherwise the value starts at the definition's default. The realtime target is set
            /// to match it so no fade is pending, and StatePercent is 1 so no state blend appears
            /// to be in progress.
            /// </summary>
            public bool Initialize(Bank inBank, int inID) {
                if (!inBank.TryGetParam(inID, out Data)) {
                    return false;
                }

                Data.Reset(ref Value);
                RealtimeTarget = Value;
                StatePercent = 1;
                return true;
            }

            /// <summary>
            /// Stops any running fade or state blend before the entry is dropped, so the tween
            /// stops writing into it.
            /// </summary>
            public void Shutdown() {
                Data = null;
                Value = 0;
                RealtimeTarget = 0;
                StatePercent = 0;
                Transition.Stop();
            }
        }

        /// <summary>
        /// Tween payload that fades an entry's raw value toward its realtime target; SetRealtime
        /// and ResetRealtime use it.
        /// </summary>
        private class RTPCTweenData : ITweenData {
            private Entry m_Entry;
            private float m_Start;

            public RTPCTweenData(Entry inEntry) {
                m_Entry = inEntry;
            }

            public void OnTweenStart() {
                // Captures the value at the moment the tween begins. A fade that replaces an
                // unfinished one therefore continues from wherever the old one stopped instead of
                // jumping.
                m_Start = m_Entry.Value;
            }

            public void ApplyTween(float inPercent) {
                // Blends linearly between the captured start and the target; the tween has already
                // applied any easing to inPercent. Example: start 0.2, target 1.0 and inPercent
                // 0.5 give 0.2 + 0.8 * 0.5 = 0.6. The target is read on every step, not captured.
                m_Entry.Value = m_Start + (m_Entry.RealtimeTarget - m_Start) * inPercent;
            }

            public void OnTweenEnd() {
            }
        }

        /// <summary>
        /// Tween payload that only drives StatePercent. SetState or ResetState switch the state
        /// value itself at once, and this percentage shows how far the blend from the previous
        /// state has progressed.
        /// </summary>
        private class StateTweenData : ITweenData {
            private Entry m_Entry;

            public StateTweenData(Entry inEntry) {
                m_Entry = inEntry;
            }

            public void OnTweenStart() {
            }

            public void ApplyTween(float inPercent) {
                m_Entry.StatePercent = inPercent;
            }

            public void OnTweenEnd() {
            }
        }

        #endregion // Inner Classes

        /// <summary>
        /// Null for the master set. For an object set it is the manager's master parameters, which
        /// TryGetEntry falls back to.
        /// </summary>
        private AudioParamSet m_ParentSet;
        /// <summary>
        /// Runs the transition tweens through Routine.Replace.
        /// </summary>
        private MonoBehaviour m_Host;
        /// <summary>
        /// Source of parameter definitions for new entries; object sets also use the master bank.
        /// </summary>
        private Bank m_MasterBank;
        /// <summary>
        /// Keyed by parameter ID. The master constructor creates it here; an object set leaves it
        /// null until TryGetOrCreateEntry makes its first override.
        /// </summary>
        private Dictionary<int, Entry> m_Entries;

        #region Lifecycle

        /// <summary>
        /// Builds the master set, which has no parent and so answers every query from its own
        /// entries.
        /// </summary>
        public AudioParamSet(AudioMgr inManager) {
            m_Host = inManager;
            m_ParentSet = null;
            m_MasterBank = inManager.MasterBank;
            m_Entries = new Dictionary<int, Entry>();
        }

        /// <summary>
        /// Builds a set for one object whose reads fall back to the manager's master parameters.
        /// </summary>
        public AudioParamSet(AudioMgr inManager, AudioObject inObject) {
            m_Host = inManager;
            m_ParentSet = inManager.MasterParams;
            m_MasterBank = inManager.MasterBank;
        }

        #endregion // Lifecycle

        #region IAudioParamSet Methods

        /// <summary>
        /// Removes this object's own entry and stops its tween, so later getters fall back to the
        /// parent's value. A parameter with no override is ignored.
        /// </summary>
        public void ClearOverride(string inParamName) {
            if (m_ParentSet == null || m_Entries == null) {
                return; // the master set has no override
            }

            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            m_Entries.TryGetValue(paramId, out entry);
            if (entry != null) {
                entry.Shutdown();
                m_Entries.Remove(paramId);
            }
        }

        public void ClearOverride(int inParamID) {
            if (m_ParentSet == null || m_Entries == null) {
                return; // the master set has no override
            }

            Entry entry;
            m_Entries.TryGetValue(inParamID, out entry);
            if (entry != null) {
                entry.Shutdown();
                m_Entries.Remove(inParamID);
            }
        }

        /// <summary>
        /// Returns the parameter to its default and creates an override entry on an object set. Any
        /// running fade or state blend is cancelled, and the target and percentage are set as if
        /// the default had been reached, so the change takes effect at once.
        /// </summary>
        public void Reset(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);
            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            entry.Data.Reset(ref entry.Value);
            if (entry.Data.Type == ParamType.Realtime) {
                entry.Transition.Stop();
                entry.RealtimeTarget = entry.Value;
            }
            else if (entry.Data.Type == ParamType.State) {
                entry.Transition.Stop();
                entry.StatePercent = 1;
            }
        }

        public void Reset(int inParamID) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            entry.Data.Reset(ref entry.Value);
            if (entry.Data.Type == ParamType.Realtime) {
                entry.Transition.Stop();
                entry.RealtimeTarget = entry.Value;
            }
            else if (entry.Data.Type == ParamType.State) {
                entry.Transition.Stop();
                entry.StatePercent = 1;
            }
        }

        public void SetBool(string inParamName, bool inbValue) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            // Writing never touches the parent. On an object set the first write creates an
            // override entry, initialised from the bank default, and the write goes only to it.
            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            entry.Data.SetBool(ref entry.Value, inbValue);
        }

        public void SetBool(int inParamID, bool inbValue) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            entry.Data.SetBool(ref entry.Value, inbValue);
        }

        public bool GetBool(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            // Reads search this set first and then the parent chain, so an object without an
            // override sees the master value. An ID unknown everywhere logs a warning and returns
            // false.
            if (!TryGetEntry(paramId, out entry, true)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return false;
            }

            return entry.Data.GetBool(ref entry.Value);
        }

        public bool GetBool(int inParamID) {
            Entry entry;
            if (!TryGetEntry(inParamID, out entry, true)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return false;
            }

            return entry.Data.GetBool(ref entry.Value);
        }

        public void SetInt(string inParamName, int inValue) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            entry.Data.SetInt(ref entry.Value, inValue);
        }

        public void SetInt(int inParamID, int inValue) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            entry.Data.SetInt(ref entry.Value, inValue);
        }

        public int GetInt(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetEntry(paramId, out entry, true)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return 0;
            }

            return entry.Data.GetInt(ref entry.Value);
        }

        public int GetInt(int inParamID) {
            Entry entry;
            if (!TryGetEntry(inParamID, out entry, true)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return 0;
            }

            return entry.Data.GetInt(ref entry.Value);
        }

        public void SetFloat(string inParamName, float inValue) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            entry.Data.SetFloat(ref entry.Value, inValue);
        }

        public void SetFloat(int inParamID, float inValue) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            entry.Data.SetFloat(ref entry.Value, inValue);
        }

        public float GetFloat(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetEntry(paramId, out entry, true)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return 0;
            }

            return entry.Data.GetFloat(ref entry.Value);
        }

        public float GetFloat(int inParamID) {
            Entry entry;
            if (!TryGetEntry(inParamID, out entry, true)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return 0;
            }

            return entry.Data.GetFloat(ref entry.Value);
        }

        public void SetEnum(string inParamName, int inValue) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            entry.Data.SetEnum(ref entry.Value, inValue);
        }

        public void SetEnum(string inParamName, Enum inValue) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            entry.Data.SetEnum(ref entry.Value, Convert.ToInt32(inValue));
        }

        public void SetEnum(int inParamID, int inValue) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            entry.Data.SetEnum(ref entry.Value, inValue);
        }

        public void SetEnum(int inParamID, Enum inValue) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            entry.Data.SetEnum(ref entry.Value, Convert.ToInt32(inValue));
        }

        public int GetEnum(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetEntry(paramId, out entry, true)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return 0;
            }

            return entry.Data.GetEnum(ref entry.Value);
        }

        public int GetEnum(int inParamID) {
            Entry entry;
            if (!TryGetEntry(inParamID, out entry, true)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return 0;
            }

            return entry.Data.GetEnum(ref entry.Value);
        }

        /// <summary>
        /// Switches to the new state at once. Unless told to skip, it also starts a blend tween
        /// whose duration the definition gives for the pair of old and new states.
        /// </summary>
        public void SetState(string inParamName, int inValue, bool inbSkipTransition = false) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            // The previous state must be read before SetState overwrites Value, because the
            // transition duration is looked up from the old state to the new one.
            int state = entry.Data.GetState(ref entry.Value);
            bool bApplied = entry.Data.SetState(ref entry.Value, inValue);

            // Skipping cancels any blend already running and marks it complete, whether or not the
            // state actually changed.
            if (inbSkipTransition) {
                entry.Transition.Stop();
                entry.StatePercent = 1;
                return;
            }

            // The blend restarts from 0 only when SetState reports the change as applied;
            // otherwise a blend already in progress keeps running. Replace stops the previous
            // tween on this handle first.
            if (bApplied) {
                entry.StatePercent = 0;
                // The new state is read back as the integer part of the stored raw value.
                entry.Transition.Replace(m_Host, Tween.Create(new StateTweenData(entry), entry.Data.GetStateTransitionDuration(state, (int) entry.Value)));
            }
        }

        public void SetState(string inParamName, Enum inValue, bool inbSkipTransition = false) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            int state = entry.Data.GetState(ref entry.Value);
            bool bApplied = entry.Data.SetState(ref entry.Value, Convert.ToInt32(inValue));

            if (inbSkipTransition) {
                entry.Transition.Stop();
                entry.StatePercent = 1;
                return;
            }

            if (bApplied) {
                entry.StatePercent = 0;
                entry.Transition.Replace(m_Host, Tween.Create(new StateTweenData(entry), entry.Data.GetStateTransitionDuration(state, (int) entry.Value)));
            }
        }

        public void SetState(int inParamID, int inValue, bool inbSkipTransition = false) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            int state = entry.Data.GetState(ref entry.Value);
            bool bApplied = entry.Data.SetState(ref entry.Value, inValue);

            if (inbSkipTransition) {
                entry.Transition.Stop();
                entry.StatePercent = 1;
                return;
            }

            if (bApplied) {
                entry.StatePercent = 0;
                entry.Transition.Replace(m_Host, Tween.Create(new StateTweenData(entry), entry.Data.GetStateTransitionDuration(state, (int) entry.Value)));
            }
        }

        public void SetState(int inParamID, Enum inValue, bool inbSkipTransition = false) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            int state = entry.Data.GetState(ref entry.Value);
            bool bApplied = entry.Data.SetState(ref entry.Value, Convert.ToInt32(inValue));

            if (inbSkipTransition) {
                entry.Transition.Stop();
                entry.StatePercent = 1;
                return;
            }

            if (bApplied) {
                entry.StatePercent = 0;
                entry.Transition.Replace(m_Host, Tween.Create(new StateTweenData(entry), entry.Data.GetStateTransitionDuration(state, (int) entry.Value)));
            }
        }

        public int GetState(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetEntry(paramId, out entry, true)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return 0;
            }

            return entry.Data.GetState(ref entry.Value);
        }

        public int GetState(int inParamID) {
            Entry entry;
            if (!TryGetEntry(inParamID, out entry, true)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return 0;
            }

            return entry.Data.GetState(ref entry.Value);
        }

        /// <summary>
        /// Works like SetState, except the target state is the definition's default and the blend
        /// depends on what Reset reports.
        /// </summary>
        public void ResetState(string inParamName, bool inbSkipTransition = false) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            int state = entry.Data.GetState(ref entry.Value);
            bool bApplied = entry.Data.Reset(ref entry.Value);

            if (inbSkipTransition) {
                entry.Transition.Stop();
                entry.StatePercent = 1;
                return;
            }

            if (bApplied) {
                entry.StatePercent = 0;
                entry.Transition.Replace(m_Host, Tween.Create(new StateTweenData(entry), entry.Data.GetStateTransitionDuration(state, (int) entry.Value)));
            }
        }

        public void ResetState(int inParamID, bool inbSkipTransition = false) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            int state = entry.Data.GetState(ref entry.Value);
            bool bApplied = entry.Data.Reset(ref entry.Value);

            if (inbSkipTransition) {
                entry.Transition.Stop();
                entry.StatePercent = 1;
                return;
            }

            if (bApplied) {
                entry.StatePercent = 0;
                entry.Transition.Replace(m_Host, Tween.Create(new StateTweenData(entry), entry.Data.GetStateTransitionDuration(state, (int) entry.Value)));
            }
        }

        /// <summary>
        /// A zero or negative duration sets the value at once. A positive one fades toward inValue
        /// over inTransitionDuration using the given easing curve.
        /// </summary>
        public void SetRealtime(string inParamName, float inValue, float inTransitionDuration = 0, Curve inTransitionCurve = Curve.Linear) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            // Immediate path. It stops any fade so the fade cannot overwrite the new value, and it
            // takes the target from the value the definition actually stored.
            if (inTransitionDuration <= 0) {
                entry.Transition.Stop();
                entry.Data.SetRealtime(ref entry.Value, inValue);
                entry.RealtimeTarget = entry.Value;
                return;
            }

            // Asking again for the target already being faded to leaves the current fade alone
            // instead of restarting it. Example: if a 2-second fade to 1.0 is half done and the
            // same call arrives, the original timing is kept.
            if (entry.RealtimeTarget == inValue) {
                return;
            }

            entry.RealtimeTarget = inValue;
            // The new tween replaces any running one. Because the start is captured when the tween
            // begins, the fade starts from the current, possibly mid-fade, value.
            entry.Transition.Replace(m_Host,
                Tween.Create(new RTPCTweenData(entry), inTransitionDuration).Ease(inTransitionCurve));
        }

        public void SetRealtime(int inParamID, float inValue, float inTransitionDuration = 0, Curve inTransitionCurve = Curve.Linear) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return;
            }

            if (inTransitionDuration <= 0) {
                entry.Transition.Stop();
                entry.Data.SetRealtime(ref entry.Value, inValue);
                entry.RealtimeTarget = entry.Value;
                return;
            }

            if (entry.RealtimeTarget == inValue) {
                return;
            }

            entry.RealtimeTarget = inValue;
            entry.Transition.Replace(m_Host, Tween.Create(new RTPCTweenData(entry), inTransitionDuration)
                .Ease(inTransitionCurve));
        }

        public void ResetRealtime(string inParamName, float inTransitionDuration = 0, Curve inTransitionCurve = Curve.Linear) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            // Like the setters, this creates an override entry on an object set, so only this
            // object's value is reset and faded.
            if (!TryGetOrCreateEntry(paramId, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return;
            }

            if (inTransitionDuration <= 0) {
                entry.Transition.Stop();
                entry.Data.Reset(ref entry.Value);
                entry.RealtimeTarget = entry.Value;
                return;
            }

            // The fade target is the definition's default. The same check as in SetRealtime skips
            // a restart when the fade is already heading there.
            float defaultVal = entry.Data.GetDefault();
            if (entry.RealtimeTarget == defaultVal) {
                return;
            }

            entry.RealtimeTarget = defaultVal;
            entry.Transition.Replace(m_Host,
                Tween.Create(new RTPCTweenData(entry), inTransitionDuration)
                .Ease(inTransitionCurve));
        }

        public void ResetRealtime(int inParamID, float inTransitionDuration = 0, Curve inTransitionCurve = Curve.Linear) {
            Entry entry;
            if (!TryGetOrCreateEntry(inParamID, out entry)) {
                Debug.LogWarning("No parameter with name " + inParamID);
                return;
            }

            if (inTransitionDuration <= 0) {
                entry.Transition.Stop();
                entry.Data.Reset(ref entry.Value);
                entry.RealtimeTarget = entry.Value;
                return;
            }

            float defaultVal = entry.Data.GetDefault();
            if (entry.RealtimeTarget == defaultVal) {
                return;
            }

            entry.RealtimeTarget = defaultVal;
            entry.Transition.Replace(m_Host,
                Tween.Create(new RTPCTweenData(entry), inTransitionDuration)
                .Ease(inTransitionCurve));
        }

        public float GetRealtime(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetEntry(paramId, out entry, true)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return 0;
            }

            // Returns where the value is heading, not where a fade has it right now; GetRaw gives
            // the in-between value. Example: during a fade from 0 to 1, this returns 1 throughout.
            return entry.RealtimeTarget;
        }

        public float GetRealtime(int inParamID) {
            Entry entry;
            if (!TryGetEntry(inParamID, out entry, true)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return 0;
            }

            return entry.RealtimeTarget;
        }

        public float GetRaw(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetEntry(paramId, out entry, true)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return 0;
            }

            // The stored raw value, mid-fade values included, without any conversion by the
            // definition.
            return entry.Value;
        }

        public float GetRaw(int inParamID) {
            Entry entry;
            if (!TryGetEntry(inParamID, out entry, true)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return 0;
            }

            return entry.Value;
        }

        public float GetTransition(string inParamName) {
            Entry entry;
            int paramId = AudioEngine.StringToID(inParamName);

            if (!TryGetEntry(paramId, out entry, true)) {
                Debug.LogWarning("No parameter with name " + inParamName);
                return 0;
            }

            // Progress of the last state change, which is 1 when no blend is running. The value
            // comes from whichever set holds the entry, so an object without an override reports
            // the master's blend.
            return entry.StatePercent;
        }

        public float GetTransition(int inParamID) {
            Entry entry;
            if (!TryGetEntry(inParamID, out entry, true)) {
                Debug.LogWarning("No parameter with id " + inParamID);
                return 0;
            }

            return entry.StatePercent;
        }

        #endregion // IAudioParamSet

        #region Internal

        private static void AlertListeners(Entry inEntry, int inParamID) {
        }

        /// <summary>
        /// Looks up an entry in this set and treats a missing dictionary as empty. When
        /// inbQueryParent is set, a miss recurses into the parent, and the flag is passed on so the
        /// search climbs the whole chain.
        /// </summary>
        private bool TryGetEntry(int inID, out Entry outEntry, bool inbQueryParent) {
            bool bResult;
            if (m_Entries == null) {
                bResult = false;
                outEntry = null;
            }
            else {
                bResult = m_Entries.TryGetValue(inID, out outEntry);
            }
            if (!bResult && inbQueryParent && m_ParentSet != null) {
                return m_ParentSet.TryGetEntry(inID, out outEntry, inbQueryParent);
            }
            return bResult;
        }

        /// <summary>
        /// Finds or creates this set's own entry without consulting the parent. A new override
        /// therefore starts from the bank default, not from the parent's current value.
        /// </summary>
        private bool TryGetOrCreateEntry(int inID, out Entry outEntry) {
            if (m_Entries == null) {
                m_Entries = new Dictionary<int, Entry>();
            }
            if (!m_Entries.TryGetValue(inID, out outEntry)) {
                outEntry = new Entry();
                // An ID the bank does not know leaves nothing in the dictionary and returns false.
                // Callers then log a warning and do nothing.
                if (!outEntry.Initialize(m_MasterBank, inID)) {
                    outEntry = null;
                    return false;
                }
                m_Entries.Add(inID, outEntry);
            }
            return true;
        }

        /// <summary>
        /// Looks up an entry only in the parent chain and skips this set's own entries. On the
        /// master set, which has no parent, it always fails.
        /// </summary>
        private bool TryGetParentEntry(int inID, out Entry outEntry) {
            if (m_ParentSet == null) {
                outEntry = null;
                return false;
            }
            return m_ParentSet.TryGetEntry(inID, out outEntry, true);
        }

        #endregion // Internal
    }
}
