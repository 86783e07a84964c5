/*
 * Registers the display names, descriptions and a food-only warning for the feeding trough and
 * chicken bowl pieces in five languages, through the mod's Jotunn localization. Register is the
 * only entry point. It fetches one CustomLocalization object and passes it five dictionaries, one
 * per language name, and each dictionary maps the same 21 keys to that language's text. The class
 * keeps no state, so the only ordering need is that Register runs before anything looks these keys
 * up.
 */
using System.Collections.Generic;
using Jotunn.Entities;
using Jotunn.Managers;

namespace AnimalFeedingTrough
{
    /// <summary>
    /// Each piece uses a pair of keys that share a prefix and end in _name and _description, and
    /// one extra key, selvero_trough_food_only, holds the shared warning. A new piece needs both of
    /// its keys added to every one of the five tables. Otherwise the languages without them get no
    /// text for it from this class. The keys are written without any leading marker, so callers
    /// must use exactly these spellings.
    /// </summary>
    internal static class TroughTranslations
    {
        /// <summary>
        /// Builds each language table with a collection initializer and hands it straight to
        /// AddTranslation, in the order English, German, Russian, Ukrainian, Japanese. A collection
        /// initializer calls Dictionary.Add once per entry, so a key repeated inside one table
        /// throws ArgumentException while that table is being built. For example, a second
        /// selvero_trough_small_name line in the German block would stop Register at German, and
        /// the Russian, Ukrainian and Japanese tables would never be added, while English would
        /// already be in. The default string comparer is case-sensitive, so two keys that differ
        /// only in letter case count as separate entries and do not throw.
        /// </summary>
        internal static void Register()
        {
            // All five AddTranslation calls go to this single object taken from Jotunn's
            // LocalizationManager singleton, so every table ends up in the same localization. The
            // first argument of each call is a language name, such as "English" or "Japanese". A
            // misspelled name would file that table under a language that nothing asks for, and no
            // error here would show it.
            CustomLocalization localization = LocalizationManager.Instance.GetLocalization();

            // English
            localization.AddTranslation("English", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "Large Feeding Trough" },
                { "selvero_trough_description",      "A long trough for feeding tamed and tameable animals. Only suitable animal food can be stored here." },
                { "selvero_trough_compact_name",     "Medium Feeding Trough" },
                { "selvero_trough_compact_description", "A shorter feeding trough for smaller pens. Holds six stacks of suitable animal food." },
                { "selvero_trough_small_name",       "Small Feeding Trough" },
                { "selvero_trough_small_description", "A low feeding trough for chickens and other small tameable animals. Holds six stacks." },
{ "selvero_trough_curved_name",       "Large Curved Feeding Trough" },
                { "selvero_trough_curved_description", "A gently curved feeding trough for round pens. Holds six stacks." },
                { "selvero_trough_curved_compact_name", "Medium Curved Feeding Trough" },
                { "selvero_trough_curved_compact_description", "A smaller curved feeding trough for compact round pens. Holds six stacks." },
                { "selvero_trough_curved_tiny_name",  "Small Curved Feeding Trough" },
                { "selvero_trough_curved_tiny_description", "A very small, low curved feeding trough for small animals and tight pens. Holds six stacks." },
                { "selvero_trough_corner_name",       "Large Corner Feeding Trough" },
                { "selvero_trough_corner_description", "An L-shaped feeding trough made for enclosure corners. Holds six stacks." },
                { "selvero_trough_corner_compact_name", "Medium Corner Feeding Trough" },
                { "selvero_trough_corner_compact_description", "A compact L-shaped feeding trough for smaller enclosure corners. Holds six stacks." },
                { "selvero_trough_corner_tiny_name",  "Small Corner Feeding Trough" },
                { "selvero_trough_corner_tiny_description", "A very small, low corner feeding trough for small animals. Holds six stacks." },
                { "selvero_chicken_bowl_name",       "Chicken Feeding Bowl" },
                { "selvero_chicken_bowl_description", "A small, low round feeding bowl made for chickens. Holds six stacks." },
                { "selvero_trough_food_only",        "Only food eaten by tameable animals can be placed in this trough." },
            });

            // German
            localization.AddTranslation("German", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "Großer Futtertrog" },
                { "selvero_trough_description",      "Ein langer Futtertrog für gezähmte und zähmbare Tiere. Hier kann nur geeignetes Tierfutter gelagert werden." },
                { "selvero_trough_compact_name",     "Mittlerer Futtertrog" },
                { "selvero_trough_compact_description", "Ein kürzerer Futtertrog für kleinere Gehege. Er bietet sechs Plätze für geeignetes Tierfutter." },
                { "selvero_trough_small_name",       "Kleiner Futtertrog" },
                { "selvero_trough_small_description", "Ein niedriger Futtertrog für Hühner und andere kleine zähmbare Tiere. Er bietet sechs Plätze." },
{ "selvero_trough_curved_name",       "Großer gebogener Futtertrog" },
                { "selvero_trough_curved_description", "Ein sanft gebogener Futtertrog für runde Gehege. Er bietet sechs Plätze." },
                { "selvero_trough_curved_compact_name", "Mittlerer gebogener Futtertrog" },
                { "selvero_trough_curved_compact_description", "Ein kleinerer gebogener Futtertrog für kompakte runde Gehege. Er bietet sechs Plätze." },
                { "selvero_trough_curved_tiny_name",  "Kleiner gebogener Futtertrog" },
                { "selvero_trough_curved_tiny_description", "Ein sehr kleiner, niedriger gebogener Futtertrog für Kleintiere und enge Gehege. Er bietet sechs Plätze." },
                { "selvero_trough_corner_name",       "Großer Eck-Futtertrog" },
                { "selvero_trough_corner_description", "Ein L-förmiger Futtertrog für Gehegeecken. Er bietet sechs Plätze." },
                { "selvero_trough_corner_compact_name", "Mittlerer Eck-Futtertrog" },
                { "selvero_trough_corner_compact_description", "Ein kompakter L-förmiger Futtertrog für kleinere Gehegeecken. Er bietet sechs Plätze." },
                { "selvero_trough_corner_tiny_name",  "Kleiner Eck-Futtertrog" },
                { "selvero_trough_corner_tiny_description", "Ein sehr kleiner, niedriger Eck-Futtertrog für Kleintiere. Er bietet sechs Plätze." },
                { "selvero_chicken_bowl_name",       "Hühner-Futterschale" },
                { "selvero_chicken_bowl_description", "Eine kleine, niedrige und runde Futterschale für Hühner. Sie bietet sechs Plätze." },
                { "selvero_trough_food_only",        "In diesen Trog kann nur Futter gelegt werden, das von zähmbaren Tieren gefressen wird." },
            });

            // Russian
            localization.AddTranslation("Russian", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "Большая кормушка" },
                { "selvero_trough_description",      "Длинная кормушка для приручённых и приручаемых животных. Сюда можно класть только подходящий для них корм." },
                { "selvero_trough_compact_name",     "Средняя кормушка" },
                { "selvero_trough_compact_description", "Укороченная кормушка для небольших загонов. Вмещает шесть стопок подходящего корма." },
                { "selvero_trough_small_name",       "Малая кормушка" },
                { "selvero_trough_small_description", "Низкая кормушка для кур и других небольших приручаемых животных. Вмещает шесть стопок." },
{ "selvero_trough_curved_name",       "Большая изогнутая кормушка" },
                { "selvero_trough_curved_description", "Плавно изогнутая кормушка для круглых загонов. Вмещает шесть стопок." },
                { "selvero_trough_curved_compact_name", "Средняя изогнутая кормушка" },
                { "selvero_trough_curved_compact_description", "Уменьшенная изогнутая кормушка для небольших круглых загонов. Вмещает шесть стопок." },
                { "selvero_trough_curved_tiny_name",  "Малая изогнутая кормушка" },
                { "selvero_trough_curved_tiny_description", "Очень маленькая низкая изогнутая кормушка для мелких животных и тесных загонов. Вмещает шесть стопок." },
                { "selvero_trough_corner_name",       "Большая угловая кормушка" },
                { "selvero_trough_corner_description", "Г-образная кормушка для углов загона. Вмещает шесть стопок." },
                { "selvero_trough_corner_compact_name", "Средняя угловая кормушка" },
                { "selvero_trough_corner_compact_description", "Компактная Г-образная кормушка для небольших углов загона. Вмещает шесть стопок." },
                { "selvero_trough_corner_tiny_name",  "Малая угловая кормушка" },
                { "selvero_trough_corner_tiny_description", "Очень маленькая низкая угловая кормушка для мелких животных. Вмещает шесть стопок." },
                { "selvero_chicken_bowl_name",       "Кормушка для кур" },
                { "selvero_chicken_bowl_description", "Маленькая низкая круглая кормушка для кур. Вмещает шесть стопок." },
                { "selvero_trough_food_only",        "В эту кормушку можно класть только корм, который едят приручаемые животные." },
            });

            // Ukrainian
            localization.AddTranslation("Ukrainian", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "Велика годівниця" },
                { "selvero_trough_description",      "Довга годівниця для приручених тварин і тварин, яких можна приручити. Сюди можна класти лише придатний для них корм." },
                { "selvero_trough_compact_name",     "Середня годівниця" },
                { "selvero_trough_compact_description", "Коротша годівниця для невеликих загонів. Вміщує шість стосів придатного корму." },
                { "selvero_trough_small_name",       "Мала годівниця" },
                { "selvero_trough_small_description", "Низька годівниця для курей та інших малих приручуваних тварин. Вміщує шість стосів." },
{ "selvero_trough_curved_name",       "Велика вигнута годівниця" },
                { "selvero_trough_curved_description", "Плавно вигнута годівниця для круглих загонів. Вміщує шість стосів." },
                { "selvero_trough_curved_compact_name", "Середня вигнута годівниця" },
                { "selvero_trough_curved_compact_description", "Зменшена вигнута годівниця для невеликих круглих загонів. Вміщує шість стосів." },
                { "selvero_trough_curved_tiny_name",  "Мала вигнута годівниця" },
                { "selvero_trough_curved_tiny_description", "Дуже мала низька вигнута годівниця для дрібних тварин і тісних загонів. Вміщує шість стосів." },
                { "selvero_trough_corner_name",       "Велика кутова годівниця" },
                { "selvero_trough_corner_description", "Г-подібна годівниця для кутів загону. Вміщує шість стосів." },
                { "selvero_trough_corner_compact_name", "Середня кутова годівниця" },
                { "selvero_trough_corner_compact_description", "Компактна Г-подібна годівниця для невеликих кутів загону. Вміщує шість стосів." },
                { "selvero_trough_corner_tiny_name",  "Мала кутова годівниця" },
                { "selvero_trough_corner_tiny_description", "Дуже мала низька кутова годівниця для дрібних тварин. Вміщує шість стосів." },
                { "selvero_chicken_bowl_name",       "Годівниця для курей" },
                { "selvero_chicken_bowl_description", "Мала низька кругла годівниця для курей. Вміщує шість стосів." },
                { "selvero_trough_food_only",        "У цю годівницю можна класти лише корм, який їдять тварини, яких можна приручити." },
            });

            // Japanese
            localization.AddTranslation("Japanese", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "大型飼い葉桶" },
                { "selvero_trough_description",      "飼いならした動物や、これから飼いならす動物に餌を与えるための長い飼い葉桶。飼いならせる動物が食べる餌だけを入れられます。" },
                { "selvero_trough_compact_name",     "中型飼い葉桶" },
                { "selvero_trough_compact_description", "小さな囲い向けの短い飼い葉桶。適した動物の餌を6枠収納できます。" },
                { "selvero_trough_small_name",       "小型飼い葉桶" },
                { "selvero_trough_small_description", "ニワトリなどの小さな飼いならせる動物向けの低い飼い葉桶。6枠収納できます。" },
{ "selvero_trough_curved_name",       "大型の湾曲した飼い葉桶" },
                { "selvero_trough_curved_description", "丸い囲い向けの緩やかに湾曲した飼い葉桶。6枠収納できます。" },
                { "selvero_trough_curved_compact_name", "中型の湾曲した飼い葉桶" },
                { "selvero_trough_curved_compact_description", "小さな丸い囲い向けの小型の湾曲した飼い葉桶。6枠収納できます。" },
                { "selvero_trough_curved_tiny_name",  "小型の湾曲した飼い葉桶" },
                { "selvero_trough_curved_tiny_description", "小動物や狭い囲い向けの、とても小さく低い湾曲した飼い葉桶。6枠収納できます。" },
                { "selvero_trough_corner_name",       "大型コーナー飼い葉桶" },
                { "selvero_trough_corner_description", "囲いの角に置けるL字型の飼い葉桶。6枠収納できます。" },
                { "selvero_trough_corner_compact_name", "中型コーナー飼い葉桶" },
                { "selvero_trough_corner_compact_description", "小さな囲いの角向けの小型L字飼い葉桶。6枠収納できます。" },
                { "selvero_trough_corner_tiny_name",  "小型コーナー飼い葉桶" },
                { "selvero_trough_corner_tiny_description", "小動物向けのとても小さく低いコーナー飼い葉桶。6枠収納できます。" },
                { "selvero_chicken_bowl_name",       "ニワトリ用の餌皿" },
                { "selvero_chicken_bowl_description", "ニワトリ向けの小さく低い丸形の餌皿。6枠収納できます。" },
                { "selvero_trough_food_only",        "この桶には、飼いならせる動物が食べる餌だけを入れられます。" },
            });
        }
    }
}
