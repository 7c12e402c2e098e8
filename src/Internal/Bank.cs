/*
 * Holds one bank's samples, buses, events and parameters in four dictionaries keyed by integer ID,
 * built from serialized bank data on construction. Path lookups hash the path with
 * AudioEngine.StringToID and use the same dictionaries. The Get methods log a warning and return
 * null on a miss, while the TryGet forms stay silent. Merge folds a source bank into a target,
 * resolving references and linking buses to their parents only after every entry has been copied;
 * Unmerge removes those same entries again.
 */
using System.Collections.Generic;
using Sylenor.Internal.Format;

namespace Sylenor.Internal
{
    /// <summary>
    /// Manages entries in a bank.
    /// </summary>
    public class Bank
    {
        /// <summary>
        /// Kept for the ID property; the dictionaries are filled from it once, in Initialize.
        /// </summary>
        protected Sylenor.Internal.Format.BankData m_Data;

        public int ID
        {
            get { return m_Data.ID; }
        }

        protected Dictionary<int, Sample> m_Samples = new Dictionary<int, Sample>();
        protected Dictionary<int, Bus> m_Buses = new Dictionary<int, Bus>();
        protected Dictionary<int, EventObject> m_Events = new Dictionary<int, EventObject>();
        protected Dictionary<int, Param> m_Params = new Dictionary<int, Param>();

        public Bank(Sylenor.Internal.Format.BankData inBankData)
        {
            Initialize(inBankData);
        }

        private void Initialize(Sylenor.Internal.Format.BankData inData)
        {
            m_Data = inData;

            foreach (var current in m_Data.Samples)
            {
                Sample sample = new Sample(current);
                // Dictionary.Add throws on a repeated ID, so two entries with the same ID in one
                // bank's data stop construction.
                m_Samples.Add(sample.ID, sample);
            }

            foreach (var current in m_Data.Buses)
            {
                Bus bus = new Bus(current);
                m_Buses.Add(bus.ID, bus);
            }

            foreach (var current in m_Data.Events)
            {
                EventObject evt = new EventObject(current);
                m_Events.Add(evt.ID, evt);
            }

            foreach (var current in m_Data.Params)
            {
                Param param = new Param(current);
                m_Params.Add(param.ID, param);
            }
        }

        #region Sample

        public virtual Sample GetSample(int inID)
        {
            Sample returnVal;
            // On a miss the out value is left at its default, so callers get null after the
            // warning.
            if (!m_Samples.TryGetValue(inID, out returnVal))
            {
                UnityEngine.Debug.LogWarning("Unable to find sample with ID " + inID);
            }
            return returnVal;
        }

        public virtual Sample GetSample(string inPath)
        {
            Sample returnVal;
            // The path is hashed to an ID first, so a path lookup succeeds exactly when an ID
            // lookup with StringToID of that path would.
            if (!m_Samples.TryGetValue(AudioEngine.StringToID(inPath), out returnVal))
            {
                UnityEngine.Debug.LogWarning("Unable to find sample with path " + inPath);
            }
            return returnVal;
        }

        public virtual bool TryGetSample(int inID, out Sample outSample)
        {
            return m_Samples.TryGetValue(inID, out outSample);
        }

        #endregion // Sample

        #region Bus

        public Bus GetBus(int inID)
        {
            Bus returnVal;
            if (!m_Buses.TryGetValue(inID, out returnVal))
            {
                UnityEngine.Debug.LogWarning("Unable to find bus with ID " + inID);
            }
            return returnVal;
        }

        public Bus GetBus(string inPath)
        {
            Bus returnVal;
            if (!m_Buses.TryGetValue(AudioEngine.StringToID(inPath), out returnVal))
            {
                UnityEngine.Debug.LogWarning("Unable to find bus with path " + inPath);
            }
            return returnVal;
        }

        public bool TryGetBus(int inID, out Bus outBus)
        {
            return m_Buses.TryGetValue(inID, out outBus);
        }

        #endregion // Bus

        #region Events

        public EventObject GetEvent(int inID)
        {
            EventObject returnVal;
            if (!m_Events.TryGetValue(inID, out returnVal))
            {
                UnityEngine.Debug.LogWarning("Unable to find event with ID " + inID);
            }
            return returnVal;
        }

        public EventObject GetEvent(string inPath)
        {
            EventObject returnVal;
            if (!m_Events.TryGetValue(AudioEngine.StringToID(inPath), out returnVal))
            {
                UnityEngine.Debug.LogWarning("Unable to find event with path " + inPath);
            }
            return returnVal;
        }

        public bool TryGetEvent(int inID, out EventObject outEvent)
        {
            return m_Events.TryGetValue(inID, out outEvent);
        }

        #endregion // Events

        #region Parameters

        public Param GetParam(int inID)
        {
            Param returnVal;
            if (!m_Params.TryGetValue(inID, out returnVal))
            {
                UnityEngine.Debug.LogWarning("Unable to find param with ID " + inID);
            }
            return returnVal;
        }

        public Param GetParam(string inPath)
        {
            Param returnVal;
            if (!m_Params.TryGetValue(AudioEngine.StringToID(inPath), out returnVal))
            {
                UnityEngine.Debug.LogWarning("Unable to find param with path " + inPath);
            }
            return returnVal;
        }

        public bool TryGetParam(int inID, out Param outParam)
        {
            return m_Params.TryGetValue(inID, out outParam);
        }

        /// <summary>
        /// A null list is replaced with a new one; an existing list is appended to, not cleared, so
        /// params from several banks can be gathered into it.
        /// </summary>
        public void GetParams(ref List<Param> ioParams)
        {
            if (ioParams == null)
            {
                ioParams = new List<Param>(m_Params.Values);
            }
            else
            {
                ioParams.AddRange(m_Params.Values);
            }

        }

        #endregion // Parameters

        #region Static

        static internal void Merge(Bank inSource, Bank inTarget, Bus inMasterBus, AudioParamSet inMasterParams)
        {
            // Deferred work lists: resolving and preloading run only after every entry is in the
            // target.
            List<IBankResolvable> toResolve = new List<IBankResolvable>();
            List<EventObject> toPreload = new List<EventObject>();

            foreach (var current in inSource.m_Samples)
            {
                // Add throws if the target already holds this key, so a bank whose IDs collide
                // with already merged ones fails partway through the merge.
                inTarget.m_Samples.Add(current.Key, current.Value);
            }

            foreach (var current in inSource.m_Buses)
            {
                inTarget.m_Buses.Add(current.Key, current.Value);
                toResolve.Add(current.Value);
            }

            bool bIgnorePreloads = false;
            foreach (var current in inSource.m_Events)
            {
                inTarget.m_Events.Add(current.Key, current.Value);
                toResolve.Add(current.Value);

                if (!bIgnorePreloads && current.Value.Preload)
                    toPreload.Add(current.Value);
            }

            foreach (var current in inSource.m_Params)
            {
                inTarget.m_Params.Add(current.Key, current.Value);
                inMasterParams.Reset(current.Key);
            }

            foreach (var current in toResolve)
            {
                // Resolution runs only after all four kinds have been added, so a bus or event can
                // find entries from this bank and from banks merged earlier through the target.
                current.Resolve(inTarget, inMasterParams);
            }
            toResolve.Clear();

            foreach (var current in inSource.m_Buses.Values)
            {
                // Buses are connected after resolution, and parents are looked up in the target,
                // so a parent may come from this bank or from any bank merged before it.
                inTarget.GetBus(current.ParentID).Connect(current);
            }

            foreach (var current in toPreload)
            {
                // Preload requests are issued last, once every event has resolved against the
                // merged target.
                current.Request();
            }
            toPreload.Clear();
        }

        /// <summary>
        /// Removal reverses Merge: each bus is disconnected from the parent it was connected to,
        /// unless that parent, from the same bank, has already left the target.
        /// </summary>
        static internal void Unmerge(Bank inSource, Bank inTarget, Bus inMasterBus, AudioParamSet inParamSet)
        {
            foreach (var current in inSource.m_Samples)
            {
                // Only the target's dictionaries shrink; the source bank's own dictionaries are
                // left untouched.
                inTarget.m_Samples.Remove(current.Key);
            }

            foreach (var current in inSource.m_Buses)
            {
                inTarget.m_Buses.Remove(current.Key);
                Bus parent;
                if (inTarget.TryGetBus(current.Value.ParentID, out parent))
                    parent.Disconnect(current.Value);
                // Clean runs on every bus of the source bank, whether or not a parent was found to
                // disconnect from.
                current.Value.Clean();
            }

            foreach (var current in inSource.m_Events)
            {
                inTarget.m_Events.Remove(current.Key);
                current.Value.Clean();
            }

            foreach (var current in inSource.m_Params)
            {
                inTarget.m_Params.Remove(current.Key);
                // Where Merge reset each parameter in the master set, removal clears its override
                // instead.
                inParamSet.ClearOverride(current.Key);
            }
        }

        static public readonly string MASTER_BANK_NAME = "bank://";
        /// <summary>
        /// Static initializers run in textual order, so MASTER_BANK_NAME is assigned before it is
        /// hashed here; swapping these two lines would pass null to StringToID.
        /// </summary>
        static public readonly int MASTER_BANK_ID = AudioEngine.StringToID(MASTER_BANK_NAME);

        #endregion // Static
    }
}
