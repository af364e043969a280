// Stand-in for Vuforia's tracker side (Vuforia): TrackerManager with its one ObjectTracker and its
// StateManager, DataSet and VuforiaUnity.StorageType. DataSet.Load reads the ImageTarget names and
// sizes from the dataset's .xml (`<QCARConfig><Tracking><ImageTarget name=".." size="W H"/>`; the
// path is taken as given, else with ".xml" added; the .dat is not read). ActivateDataSet puts one
// GameObject ("New Game Object") with an ImageTargetBehaviour per ImageTarget in the scene, once per
// dataset while those objects live; deactivating the dataset or stopping the tracker loses its
// trackables. The StateManager lists every live TrackableBehaviour that has awoken (from datasets
// and placed in scenes); the active ones are those not NOT_FOUND.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia {

    public static class VuforiaUnity {
        public enum StorageType { STORAGE_ABSOLUTE }
    }

    public class TrackerManager {
        public static readonly TrackerManager Instance = new TrackerManager();
        readonly ObjectTracker m_ObjectTracker = new ObjectTracker();
        readonly StateManager m_StateManager = new StateManager();
        public T GetTracker<T>() where T : class { return m_ObjectTracker as T; }
        public StateManager GetStateManager() { return m_StateManager; }
    }

    public class StateManager {
        internal static readonly List<TrackableBehaviour> s_Behaviours = new List<TrackableBehaviour>();

        internal static List<TrackableBehaviour> Live() {
            s_Behaviours.RemoveAll(b => b == null);
            return s_Behaviours.ToList();
        }
        internal static void Lose(Func<TrackableBehaviour, bool> which) {
            foreach (TrackableBehaviour b in Live().Where(which)) {
                b.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
            }
        }

        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return Live(); }
        public IEnumerable<TrackableBehaviour> GetActiveTrackableBehaviours() { return Live().Where(b => b.CurrentStatus != TrackableBehaviour.Status.NOT_FOUND).ToList(); }
    }

    public class ObjectTracker {
        readonly List<DataSet> m_DataSets = new List<DataSet>();
        internal bool m_Running;

        public DataSet CreateDataSet() {
            DataSet ds = new DataSet { m_Tracker = this };
            m_DataSets.Add(ds);
            return ds;
        }
        public IEnumerable<DataSet> GetDataSets() { return m_DataSets.ToList(); }

        public bool ActivateDataSet(DataSet dataSet) {
            if (dataSet.m_Targets == null) {
                return false;
            }
            dataSet.m_Active = true;
            if (!StateManager.Live().Any(b => b.m_DataSet == dataSet)) {
                foreach (KeyValuePair<string, Vector2> t in dataSet.m_Targets) {
                    ImageTargetBehaviour b = new GameObject().AddComponent<ImageTargetBehaviour>();
                    b.TrackableName = t.Key;
                    b.Size = t.Value;
                    b.m_DataSet = dataSet;
                }
            }
            return true;
        }
        public bool DeactivateDataSet(DataSet dataSet) {
            dataSet.m_Active = false;
            StateManager.Lose(b => b.m_DataSet == dataSet);
            return true;
        }

        public bool Start() { m_Running = true; return true; }
        public void Stop() {
            m_Running = false;
            StateManager.Lose(b => b.m_DataSet != null && b.m_DataSet.m_Tracker == this);
        }
    }

    public class DataSet {
        internal ObjectTracker m_Tracker;
        internal List<KeyValuePair<string, Vector2>> m_Targets;
        internal bool m_Active;

        public bool Load(string path, VuforiaUnity.StorageType storageType) {
            string file = File.Exists(path) ? path : path + ".xml";
            if (!File.Exists(file)) {
                return false;
            }
            try {
                XDocument doc = XDocument.Load(file);
                if (doc.Root.Name.LocalName != "QCARConfig") {
                    return false;
                }
                m_Targets = doc.Descendants().Where(e => e.Name.LocalName == "ImageTarget").Select(e => {
                    float[] s = ((string)e.Attribute("size") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    return new KeyValuePair<string, Vector2>((string)e.Attribute("name"), s.Length == 2 ? new Vector2(s[0], s[1]) : Vector2.zero);
                }).ToList();
            } catch (Exception e) when (e is XmlException || e is FormatException) {
                return false;
            }
            return true;
        }
    }
}
