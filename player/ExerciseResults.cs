using System.Collections.Generic;
using System.Linq;
using MCT;
using MCT.StateMachine;
using MCT.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static readonly string[] ColumnNames = { "Reaction time left (s)", "Reaction time right (s)", "Velocity top", "Velocity bottom", "Left (%)", "Right (%)" };

        /// <summary>
        /// The results: the table, the charts against their norms, the weight symmetries; the saving of
        /// their images (cloned into render canvases), quitting, and the launcher exchange.
        /// </summary>
        static void BuildResults(Transform mct, StateMachineDriver driver)
        {
            GameObject results = Ui.Node("Results", mct);
            GameObject table = BuildTable(results.transform);

            GameObject charts = Ui.Node("Charts", results.transform);
            Bar barPrefab = BarPrefab("Bar"), abovePrefab = BarPrefab("BarAbove"), belowPrefab = BarPrefab("BarBelow");
            Graduation graduationPrefab = Engine.CreatePrefab(() => Ui.Node("Graduation", null)).AddComponent<Graduation>();
            graduationPrefab.Set("_text", Ui.Text("Value", graduationPrefab.transform, ""));
            Legend legendPrefab = Engine.CreatePrefab(() => Ui.Node("Legend", null)).AddComponent<Legend>();
            legendPrefab.Set("_text", Ui.Text("Text", legendPrefab.transform, ""));

            BarChart Chart(string name, bool dual, BarChart reference = null)
            {
                GameObject node = Ui.Node(name, charts.transform);
                BarChart chart = dual ? node.AddComponent<DualBarChart>() : node.AddComponent<BarChart>();
                chart.OnValueChange = new BarChart.ValueChangeEvent();
                chart.Set("_leftArea", Ui.Node("Graduations", node.transform)).Set("_bottomArea", Ui.Node("Legend", node.transform))
                    .Set("_centerArea", Ui.Node("Bars", node.transform)).Set("_graduationPrefab", graduationPrefab).Set("_legendPrefab", legendPrefab)
                    .Set("_values", Enumerable.Repeat(0f, 6).ToList()).Set("_legend", ConditionNames.ToList());
                if (dual)
                    chart.Set("_barPrefab", barPrefab).Set("_referenceChart", reference).Set("_aboveRefererenceBar", abovePrefab).Set("_belowRefererenceBar", belowPrefab);
                else
                    chart.Set("_barPrefab", barPrefab);
                return chart;
            }

            BarChart reactionLeftNorm = Chart("ReactionTimeLeftNorm", false), reactionRightNorm = Chart("ReactionTimeRightNorm", false);
            BarChart velocityTopNorm = Chart("VelocityTopNorm", false), velocityBottomNorm = Chart("VelocityBottomNorm", false);
            var setter = results.AddComponent<ResultsSetter>();
            setter.Set("_resultTabular", table.GetComponent<ResultTabular>())
                .Set("_reactionTimeLeftNorm", reactionLeftNorm).Set("_reactionTimeRightNorm", reactionRightNorm)
                .Set("_velocityTopNorm", velocityTopNorm).Set("_velocityBottomNorm", velocityBottomNorm)
                .Set("_reactionTimeLeft", Chart("ReactionTimeLeft", true, reactionLeftNorm)).Set("_reactionTimeRight", Chart("ReactionTimeRight", true, reactionRightNorm))
                .Set("_velocityTop", Chart("VelocityTop", true, velocityTopNorm)).Set("_velocityBottom", Chart("VelocityBottom", true, velocityBottomNorm));

            GameObject symmetries = Ui.Node("WeightSymmetries", results.transform);
            setter.Set("_weightSymmetries", Enumerable.Range(0, 6).Select(i =>
            {
                var widget = Ui.Node("Condition" + i, symmetries.transform).AddComponent<WeightSymmetryResultWidget>();
                RepartitionParts(widget);
                return widget.Set("_normArea", (RectTransform)Ui.Node("Norm", widget.transform, typeof(Image)).transform);
            }).ToList());

            BuildQuitAndSave(mct, driver, table, charts);
        }

        /// <summary>The results table: a row a condition (tagged TableRow), a cell a column (tagged TableCell).</summary>
        static GameObject BuildTable(Transform parent)
        {
            GameObject table = Ui.Node("Table", parent);
            GameObject header = Ui.Node("Header", table.transform);
            foreach (string column in ColumnNames) Ui.Text(column, header.transform, column);
            GameObject rows = Ui.Node("Rows", table.transform);
            for (int condition = 0; condition < ConditionNames.Length; condition++)
            {
                GameObject row = Ui.Node("Row" + condition, rows.transform);
                row.tag = "TableRow";
                Ui.Text("Condition", row.transform, ConditionNames[condition]);
                for (int column = 0; column < ColumnNames.Length; column++)
                    Ui.Text("Cell" + column, row.transform, "0").gameObject.tag = "TableCell";
            }
            table.AddComponent<ResultTabular>().Set("_rowContainer", rows.transform);
            return table;
        }

        static Bar BarPrefab(string name)
        {
            GameObject prefab = Engine.CreatePrefab(() => Ui.Node(name, null));
            var fill = (RectTransform)Ui.Node("Fill", prefab.transform, typeof(Image)).transform;
            var value = (RectTransform)Ui.Text("Value", prefab.transform, "").transform;
            return prefab.AddComponent<Bar>().Set("_fill", fill).Set("_textValue", value);
        }

        /// <summary>
        /// Quitting (Escape, the quit buttons), the saving of the result images through their render
        /// canvases, and the launcher exchange, whose output is written before the application quits
        /// in GP mode.
        /// </summary>
        static void BuildQuitAndSave(Transform mct, StateMachineDriver driver, GameObject table, GameObject charts)
        {
            var handler = new GameObject("CommunicationManagerHandler").AddComponent<CommunicationManagerHandler>();
            handler.CommunicationModules = new List<CommunicationModule>();

            var quit = new GameObject("QuitManager").AddComponent<QuitManager>();
            quit.Set("_behavioursToDisableOnQuit", new List<MonoBehaviour> { driver });
            quit.BeforeApplicationQuit = new UnityEvent();
            quit.BeforeApplicationQuit.AddPersistentListener(new UnityAction(handler.RefreshOutputFile));
            Ui.Button("QuitButton", mct, "Quit", Ui.Node("Quitter", mct).AddComponent<QuitManagerQuitter>().Quit);

            var save = new GameObject("SaveManager").AddComponent<SaveManager>();
            save.communicationManagerOutput = handler;
            save.Set("_tabularRenderInfo", RenderInfo("Table", "Tableau", table)).Set("_graphRenderInfo", RenderInfo("Graphs", "Graphiques", charts));
        }

        /// <summary>What renders one result image: a canvas that the object is cloned into, seen by a camera that renders into a texture.</summary>
        static ImageRenderInfo RenderInfo(string english, string french, GameObject objectToClone)
        {
            var container = Ui.Canvas("Render" + english).GetComponent<Canvas>();
            var camera = new GameObject("Render" + english + "Camera").AddComponent<Camera>();
            camera.targetTexture = new RenderTexture(1920, 1080, 24);
            camera.backgroundColor = new Color(0.96f, 0.96f, 0.96f, 1f);
            return new ImageRenderInfo
            {
                RenderTexture = camera.targetTexture,
                WhiteBackground = true,
                DeleteWhiteEdges = true,
                EnglishName = english,
                FrenchName = french,
                ObjectToClone = objectToClone,
                Container = container,
            };
        }
    }
}
