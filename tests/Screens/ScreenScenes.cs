using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LORVIVIO.Backgammon;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Backgammon.Tests
{
    /// <summary>
    /// The scenes of the menu screens and their dialogs, laid out as their controllers expect:
    /// each object field of a controller is an object of its own below it, a list of buttons holds
    /// four, and a button carries an image, a label and the "star" and "lock" marks.
    /// </summary>
    internal static class ScreenScenes
    {
        public static readonly (string, Action)[] All =
        {
            Scene<MainMenuUiController>("MainMenu"),
            Scene<GameSetupUIController>("GameSetup", ui =>
            {
                TestApp.Add<AtlasImage>(ui.ThemeButton.transform);
                ui.CustomizeButtons.ForEach(b => TestApp.Add<AvatarController>(b.transform));
            }),
            Scene<CustomizeUIController>("Customize", ui =>
            {
                Buttons(ui.FeatureButtons, 7);
                Buttons(ui.Category2Buttons, 2);
                Buttons(ui.Category3Buttons, 3);
                Buttons(ui.ColorButtons, 6);
                Buttons(ui.UnlockOptionButtons, 6);
                Buttons(ui.OptionButtons, 6).ForEach(b => TestApp.Add<AvatarController>(b.transform));
            }),
            Scene<SettingsUIController>("Settings"),
            Scene<StatsUiController>("Stats"),
            Scene<ShopUIController>("Shop", ui =>
            {
                foreach (var item in new[] { ui.PurchaseAdsItem, ui.PurchaseAvatarsItem, ui.PurchaseThemesItem })
                {
                    TestApp.Add<Text>(item.transform, "Title");
                    TestApp.Add<Text>(item.transform, "Description");
                    TestApp.Add<Text>(item.transform, "Price");
                    Fill(TestApp.Add<GameActionButton>(item.transform));
                }
            }),
            Scene<QuestionDialogController>("QuestionDialog"),
            Scene<UnlockDialogController>("UnlockDialog"),
            Scene<VipDialogController>("VipDialog"),
            Scene<ReviewDialogController>("ReviewDialog")
        };

        private static (string, Action) Scene<T>(string name, Action<T> finish = null) where T : Component
        {
            return (name, () =>
            {
                var controller = Fill(TestApp.Add<T>());
                finish?.Invoke(controller);
            });
        }

        private static List<GameActionButton> Buttons(GameObject group, int count)
        {
            return Enumerable.Range(0, count).Select(i => Fill(TestApp.Add<GameActionButton>(group.transform))).ToList();
        }

        private static T Fill<T>(T component) where T : Component
        {
            if (component is Selectable)
            {
                component.gameObject.AddComponent<AtlasImage>();
                TestApp.Add<Text>(component.transform, "Label");
                TestApp.Add<AtlasImage>(component.transform, "Star").gameObject.tag = "star";
                TestApp.Add<AtlasImage>(component.transform, "Lock").gameObject.tag = "lock";
            }
            var fields = component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => f.DeclaringType.Assembly == typeof(Main).Assembly);
            foreach (var field in fields)
            {
                var type = field.FieldType;
                if (typeof(Component).IsAssignableFrom(type))
                {
                    field.SetValue(component, Child(component, type, field.Name));
                }
                else if (type == typeof(GameObject))
                {
                    field.SetValue(component, Child(component, typeof(Transform), field.Name).gameObject);
                }
                else if (type.IsGenericType && typeof(Component).IsAssignableFrom(type.GetGenericArguments()[0]))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    for (var i = 0; i < 4; i++)
                    {
                        list.Add(Child(component, type.GetGenericArguments()[0], field.Name + i));
                    }
                    field.SetValue(component, list);
                }
            }
            return component;
        }

        private static Component Child(Component parent, Type type, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return Fill(type == typeof(Transform) ? go.transform : go.AddComponent(type));
        }
    }
}
