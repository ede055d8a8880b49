/*
 * Holds a fixed table of interface strings, one row per message, and uses it in two ways. Each row
 * is keyed by its fr text and also carries the en, cn, sp, cl and cr texts. The static
 * gettranslation looks up a fr string and returns the column named by the static newlang, using en
 * when that column is empty, so callers can translate text built at run time. When Unity starts
 * the component, Start logs rows that repeat a fr text or an _i value or have _i 0, then swaps
 * every loaded UI Text and TextMeshPro text whose whole string equals a row's oldlang column for
 * that row's newlang column. Update and OnGUI are separate from translation: they keep a smoothed
 * frame time and draw it, with the frame rate, as a small yellow label at the top left.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Linq;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System;

/// <summary>
/// A MonoBehaviour, so Unity calls Start, Update and OnGUI on each enabled instance. The table, the
/// two language codes and gettranslation are static, so they are shared by every instance and can
/// be used with no instance in the scene. Each instance runs the full retranslation pass in its own
/// Start, over the same global set of texts and with the same static codes.
/// </summary>
public class language : MonoBehaviour
{
    /// <summary>
    /// Code of the language the texts currently show. Start compares each text with this column of
    /// every row, so it must name the language the texts are really in; a text in any other
    /// language matches nothing and is left as it is. Start recognises fr, en, cn, sp, cl and cr
    /// here. Nothing in this class assigns it, so after Start has switched the texts it still holds
    /// the earlier code.
    /// </summary>
    public static string oldlang = "fr";
    /// <summary>
    /// Code of the language wanted. For gettranslation, fr means return the argument untouched, and
    /// en, cn, sp, cl and cr pick that column. Any other code still triggers the search and the
    /// missing-string log, but the argument comes back unchanged. Start also accepts fr as a
    /// target, and does nothing to texts while this equals oldlang.
    /// </summary>
    public static string newlang = "fr";
    /// <summary>
    /// One row of the table: the fr key and the same message in the other five columns. Any string
    /// field left out of a row's initializer is null. For the non-en columns, both gettranslation
    /// and Start treat null like an empty string and use en instead.
    /// </summary>
    public struct langitem
    {
        /// <summary>
        /// Numeric tag of the row. Nothing in this class looks a row up by it; Start only logs rows
        /// whose _i repeats in a later row or is 0. The short messages are numbered upward from 1,
        /// and the long multi-line rows start at 10000.
        /// </summary>
        public int _i;
        /// <summary>
        /// Key column. gettranslation finds a row by comparing this field with its argument using
        /// C#'s ordinal string equality, so case, accents, spaces and punctuation must match
        /// exactly. Start uses it as the comparison column when oldlang is fr and as the
        /// replacement when newlang is fr.
        /// </summary>
        public string fr;
        /// <summary>
        /// Fallback column. Wherever the wanted column is null or empty, gettranslation (for cn,
        /// sp, cl and cr) and Start (for every target) return this text instead. When en itself is
        /// requested, gettranslation returns it exactly as stored.
        /// </summary>
        public string en;
        /// <summary>
        /// Empty in the rows that follow the ones about licence and scene lists, so those rows give
        /// their en text when cn is requested.
        /// </summary>
        public string cn;
        /// <summary>
        /// Left unset in several rows, for example the rows whose fr is "Composante rouge" or
        /// "Composante verte". In those rows it is null, so a request for sp yields the en text.
        /// </summary>
        public string sp;
        /// <summary>
        /// Set to an empty string in a number of rows, such as the one whose fr is "Composante
        /// verte". Empty and null are handled alike, so those rows fall back to en.
        /// </summary>
        public string cl;
        /// <summary>
        /// Set to an empty string in many of the rows from the multi-user messages onward. For
        /// example, the row whose fr is "Défini l'angle en degrés" gives its en text when cr is
        /// requested.
        /// </summary>
        public string cr;
    }

    /// <summary>
    /// The whole table, built once when the class is first used. Row order matters: gettranslation
    /// and Start both stop at the first row that matches, so when two rows share a string in the
    /// column being matched, the earlier row decides. For example, two rows have the en text "Reset
    /// the simulation" but different cl texts, so a Start pass from en to cl always uses the
    /// earlier row. The rows from 10000 on hold verbatim strings whose line breaks are part of the
    /// value, so a lookup has to pass the whole block, line breaks included, to match.
    /// </summary>
    public static langitem[] langitems = new[] {
        new langitem() {
           // The duplicate log in Start needs _i values to be distinct and non-zero, but not
           // consecutive, which is why the long rows can jump to 10000.
           _i =   1, 
fr = "Cliquez ou touchez l'écran", 
en = "Click or touch the screen", 
cn = "请点击或触摸屏幕", 
sp = "Haz clic o toca la pantalla",
cr = "Klikni ili dodirni zaslon",
cl = "Fes clic o toca la pantalla",
        },
        new langitem() {
           _i =   2, 
fr = "Connexion", 
en = "Log in", 
cn = "登录", 
sp = "Iniciar sesión",
cr = "Prijava",
cl = "Iniciar sessió",
        },
        new langitem() {
           _i =   3, 
fr = "Créer un compte", 
en = "Sign in", 
cn = "创建账户", 
sp = "Registrate",
cr = "Registracija",
cl = "Registra't",
        },
        new langitem() {
           _i =   4, 
fr = "ou saisissez un code de connexion...", 
en = "or Enter a connection code...", 
cn = "或者输入一个连接代码", 
sp = "o ingresa un código de conexión ...",
cr = "ili unesi kod za povezivanje...",
cl = "o ingressa un codi de connexió ...",
        },
        new langitem() {
           _i =   5, 
fr = "Saisissez votre mot de passe...", 
en = "Enter your password...", 
cn = "输入您的密码", 
sp = "Introduce tu contraseña",
cr = "Unesite lozinku...",
cl = "Introdueix la teva contrasenya",
        },
        new langitem() {
           _i =   6, 
fr = "Saisissez votre identifiant...", 
en = "Enter your id...", 
cn = "输入您的账户名称", 
sp = "Introduce tu ID",
cr = "Unesite vaš ID...",
cl = "Introdueix el teu ID",
        },
        new langitem() {

           _i =   7, 
fr = "Qualité d'affichage", 
en = "Rendering quality", 
cn = "渲染质量", 
sp = "Calidad de renderizado",
cr = "Kvaliteta renderiranja",
cl = "Qualitat de renderitzat",
        },
        new langitem() {

           _i =   8, 
fr = "La connexion a échouée, vérifiez svp vos informations de connexion.", 
en = "Login has failed, please verify your login informations.", 
cn = "登录失败，请检查您的登录信息", 
sp = "El inicio de sesión ha fallado, verifica la información de inicio de sesión",
        },
        new langitem() {

           _i =   9, 
fr = "Annuler", 
en = "Cancel", 
cn = "取消", 
sp = "Cancelar",
cr = "Otkaži",
cl = "Cancel·la",
        },
        new langitem() {

           _i =  10, 
fr = "Connexion en cours...", 
en = "Connecting...", 
cn = "连接中……", 
sp = "Conexión en curso",
cr = "Povezivanje...",
cl = "Connexió en curs",
        },
        new langitem() {

           _i =  11, 
fr = "Démarrage en cours...", 
en = "Starting...", 
cn = "启动中……", 
sp = "Iniciando",
cr = "Pokretanje...",
cl = "Iniciant",
        },
        new langitem() {

           _i =  12, 
fr = "La connexion a échouée, il y a trop d'utilisateurs connectés par rapport à ce qu'autorise la licence.", 
en = "Login has failed, too much users connected for this license", 
cn = "登录失败，使用该账号的用户过多", 
sp = "El inicio de sesión ha fallado, hay demasiados usuarios conectados para esta licencia",
cr = "Prijava nije uspjela, previše je korisnika povezano na ovu licencu",
cl = "L'inici de la sessió ha fallat, hi ha massa usuaris connectats per aquesta llicència",
        },
        new langitem() {

           _i =  13, 
fr = "Pour le plaisir, l'apprentissage et bien plus encore ...", 
en = "For fun, learning and much more...", 
cn = "寓教于乐，其乐无穷……", 
sp = "Para jugar, aprender y mucho más…",
cr = "Za zabavu, učenje i još mnogo toga...",
cl = "Per jugar, aprendre i molt més ...",
        },
        new langitem() {

           _i =  14, 
fr = "Masse en kg (0=objet fixe)", 
en = "Mass in kg (0=fixed object)", 
cn = "质量（kg）（0 = 固定对象）", 
sp = "Masa en kg (0 = objeto fijo)",
cr = "Težina u kg (0=stalni objekt)",
cl = "Massa en kg (0 = objecte fix)",
        },
        new langitem() {

           _i =  15, 
fr = "Coefficient de friction statique", 
en = "Static friction coefficient", 
cn = "静摩擦系数", 
sp = "Coeficiente de fricción estática",
cr = "Koeficijent statičkog trenja",
cl = "Coeficient de fricció estàtica",
        },
        new langitem() {

           _i =  16, 
fr = "Coefficient de friction dynamique", 
en = "Dynamic friction coefficient", 
cn = "动摩擦系数", 
sp = "Coeficiente de fricción dinámica",
cr = "Koeficijent dinamičkog trenja",
cl = "Coeficient de fricció dinàmica",
        },
        new langitem() {

           _i =  17, 
fr = "Coefficient de restitution", 
en = "Bouncing coefficient", 
cn = "弹性系数", 
sp = "Coeficiente de restitución",
cr = "Odbijajući koeficijent",
cl = "Coeficient de restitució",
        },
        new langitem() {

           _i =  18, 
fr = "La connexion a échouée, la licence est périmée.", 
en = "Login has failed, the license is out of date.", 
cn = "登陆失败，许可证已过期", 
sp = "El inicio de sesión ha fallado, la licencia ha caducado",
cr = "Prijava nije uspjela, licenca je istekla.",
cl = "L'inici de la sessió ha fallat, la llicència ha caducat",
        },
        new langitem() {

           _i =  19, 
fr = "Entrez le nom de la variable ...", 
en = "Enter the variable name...", 
cn = "请输入变量名称", 
sp = "Ingresa el nombre de la variable...",
cr = "Unesi naziv varijable...",
cl = "Ingressa el nom de la variable ...",
        },
        new langitem() {

           _i =  20, 
fr = "Ajouter une variable", 
en = "Add a variable", 
cn = "添加一个变量", 
sp = "Añadir variable",
cr = "Dodaj varijablu",
cl = "Afegir variable",
        },
        new langitem() {

           _i =  21, 
fr = "Modifier une variable", 
en = "Modify a variable", 
cn = "修改一个变量", 
sp = "Modificar variable",
cr = "Izmjeni varijablu",
cl = "Modificar variable",
        },
        new langitem() {

           _i =  22, 
fr = "Chargement en cours...", 
en = "Loading...", 
cn = "载入中……", 
sp = "Cargando",
cr = "Učitavanje...",
cl = "Carregant",
        },
        new langitem() {

           _i =  23, 
fr = "Supprime le ou les systèmes", 
en = "Delete device(s)", 
cn = "删除", 
sp = "Eliminar el o los sistemas",
cr = "Izbriši uređaj(e)",
cl = "Eliminar el(s) sistema(es)",
        },
        new langitem() {

           _i =  24, 
fr = "Supprimer", 
en = "Delete", 
cn = "删除", 
sp = "Borrar",
cr = "Izbriši ",
cl = "Esborrar",
        },
        new langitem() {

           _i =  25, 
fr = "Valider", 
en = "Validate", 
cn = "验证", 
sp = "Validar",
cr = "Potvrdi",
cl = "Validar",
        },
        new langitem() {

           _i =  26, 
fr = "Code à communiquer à vos utilisateurs", 
en = "Code to communicate to your users", 
cn = "与您的用户通信的代码", 
sp = "Código para comunicarte con tus usuarios",
cr = "Kôd za komunikaciju sa korisnicima",
cl = "Codi per comunicar-te amb els teus usuaris",
        },
        new langitem() {

           _i =  27, 
fr = "Mettre à jour", 
en = "Refresh", 
cn = "刷新", 
sp = "Actualizar",
cr = "Osvježi",
cl = "Actualitzar",
        },
        new langitem() {

           _i =  28, 
fr = "Perdu", 
en = "Lost", 
cn = "丢失", 
sp = "Perdido",
cr = "Izgubio si",
cl = "Perdut",
        },
        new langitem() {

           _i =  29, 
fr = "Chargement du système", 
en = "Loading device", 
cn = "加载设备", 
sp = "Cargando el sistema",
cr = "Učitavanje uređaja",
cl = "Carregant el sistema",
        },
        new langitem() {

           _i =  30, 
fr = "Chargement de la liste des systèmes", 
en = "Loading devices list", 
cn = "加载设备列表中", 
sp = "Cargando la lista de dispositivos",
cr = "Učitvanje popisa uređaja",
cl = "Carregant la llista de dispositius",
        },
        new langitem() {

           _i =  31, 
fr = "Enregistrement du système", 
en = "Saving device", 
cn = "保存设备", 
sp = "Guardando sistema",
cr = "Spremanje uređaja",
cl = "Desa sistema",
        },
        new langitem() {
 
           _i =  32, 
fr = "Enregistrement du programme", 
en = "Saving program", 
cn = "节目录像", 
sp = "Guardando el programa",
cr = "Spremanje programa",
cl = "Desa programa",
        },
        new langitem() {

           _i =  33, 
fr = "Utilisez svp la version exécutable de talsaro pour faire ceci", 
en = "Please use the exe talsaro version to do this", 
cn = "请使用EXE版本Talsaro执行此操作", 
sp = "Utiliza por favor la versión exe para realizar esta acción",
cr = "Molimo vas koriste Mirandinu exe verziju da biste ovo napravili",
cl = "Utilitza si us plau la versió exe per executar aquesta acció",
        },
        new langitem() {

           _i =  34, 
fr = "Votre quota de sauvegarde de scènes est dépassé.Vous devez effacer une scène sauvegardée ou disposer d'une licence supérieure pour étendre votre quota.", 
en = "Your scene save quotahas been exceeded.You must delete a saved scene or have a higherlicense to extend your quota.", 
cn = "已超过场景保存限制。您必须删除已保存的场景或拥有更高的许可证才能扩展限制。", 
sp = "Se ha excedido el número de escenarios permitidos. Debes eliminar un escenario guardado o tener una licencia superior para guardar más escenarios.",
cr = "Vaš broj zahtjeva za spremanje vježbe je premašio limit. Morate izbrisati spremljenu vježbu ili imati napredniju licencu kako bi proširili broj spremljenih vježbi.",
cl = "S'ha excedit el nombre d'escenaris permesos. Has de suprimir un escenari desat o tenir una llicència superior per desar més escenaris.",
        },
        new langitem() {

           _i =  35, 
fr = "En savoir plus sur les versions", 
en = "I need more informations on versions", 
cn = "我需要更多关于版本的信息", 
sp = "Obtén más información sobre las versiones.",
cr = "Moram imati više informacija o verzijama",
cl = "Més informació sobre les versions.",
        },
        new langitem() {

           _i =  36, 
fr = "Vous devez disposer d'une licence Standard ou Premium pour accéder à ce système", 
en = "You must have a Standard or Premium license to use this device", 
cn = "您必须拥有标准版或高级版许可才能使用此设备", 
sp = "Debes tener una licencia estándar o premium para usar este dispositivo",
cr = "Morate imati Standardnu ili Premium licencu kako bi koristili ovaj uređaj",
cl = "Has de tenir una llicència estàndard o premium per usar aquest dispositiu",
        },
        new langitem() {

           _i =  37, 
fr = "Chargement de la scène", 
en = "Loading scene", 
cn = "加载场景", 
sp = "Cargando escenario",
cr = "Učitava se vježba",
cl = "Carregant escenari",
        },
        new langitem() {

           _i =  38, 
fr = "Chargement du programme", 
en = "Loading program", 
cn = "加载程序", 
sp = "Cargando programa",
cr = "Učitava se program",
cl = "Carregant programa",
        },
        new langitem() {

           _i =  39, 
fr = "Enregistrement de la scène", 
en = "Saving scene", 
cn = "保存场景", 
sp = "Guardando escenario",
cr = "Vježba se sprema",
cl = "Desant escenari",
        },
        new langitem() {

           _i =  40, 
fr = "Vous devez disposer d'une licence Premium pour accéder à l'éditeur de systèmes", 
en = "You must have a Premium license to open the device editor", 
cn = "您必须拥有高级版许可才能打开设备编辑器", 
sp = "Debes tener una licencia Premium para acceder al editor de dispositivos",
cr = "Morate imati Premium licencu kako bi mogli uređivati",
cl = "Has de tenir una llicència Premium per accedir a l'editor de dispositius",
        },
        new langitem() {

           _i =  41, 
fr = "Nom", 
en = "Name", 
cn = "名称", 
sp = "Nombre",
cr = "Ime",
cl = "Nom",
        },
        new langitem() {

           _i =  42, 
fr = "Mot de passe", 
en = "Password", 
cn = "密码", 
sp = "Contraseña",
cr = "Lozinka",
cl = "Contrasenya",
        },
        new langitem() {

           _i =  43, 
fr = "Défi", 
en = "Challenge", 
cn = "挑战", 
sp = "Desafío",
cr = "Vježba",
cl = "Desafiament",
        },
        new langitem() {

           _i =  44, 
fr = "Dernier essai", 
en = "Last try", 
cn = "上一次尝试", 
sp = "Último intento",
cr = "Zadnji pokušaj",
cl = "Últim intent",
        },
        new langitem() {

           _i =  45, 
fr = "Nombre d'essais", 
en = "Number of tries", 
cn = "尝试次数", 
sp = "Número de intentos",
cr = "Broj pokušaja",
cl = "Nombre d'intents",
        },
        new langitem() {

           _i =  46, 
fr = "Niveau atteint", 
en = "Level reached", 
cn = "任务达成", 
sp = "Nivel alcanzado",
cr = "Ostvareni zadaci",
cl = "Nivell assolit",
        },
        new langitem() {

           _i =  47, 
fr = "La zone Nom ne peut pas être vide", 
en = "The Name area cannot be void", 
cn = "名称区域不能为空", 
sp = "Debes introducir un nombre",
cr = "Unos imena je obavezan",
cl = "Has d'introduir un nom",
        },
        new langitem() {

           _i =  48, 
fr = "Ce nom existe déjà", 
en = "This name is already used", 
cn = "该名称已被使用", 
sp = "Este nombre ya existe",
cr = "Ime već postoji",
cl = "Aquest nom ja existeix",
        },
        new langitem() {

           _i =  49, 
fr = "La zone Mot de passe ne peut pas être vide", 
en = "The password area cannot be void", 
cn = "密码区域不能为空", 
sp = "Debes introducir una contraseña",
cr = "Unos lozinke je obavezan",
cl = "Has d'introduir una contrasenya",
        },
        new langitem() {

           _i =  50, 
fr = "Opération réalisée avec succès", 
en = "Done", 
cn = "已完成", 
sp = "Operación realizada con éxito",
cr = "Gotovo",
cl = "Operació realitzada amb èxit",
        },
        new langitem() {

           _i =  51, 
fr = "Echec :", 
en = "Failed:", 
cn = "失败：", 
sp = "Error",
cr = "Nije uspjelo:",
cl = "Error",
        },
        new langitem() {

           _i =  52, 
fr = "Chargement d'une vignette", 
en = "Load a vignette", 
cn = "加载插图", 
sp = "Cargando una miniatura",
cr = "Učitaj naljepnicu",
cl = "Carregant una miniatura",
        },
        new langitem() {

           _i =  53, 
fr = "Sélectionner", 
en = "Select", 
cn = "选择", 
sp = "Seleccionar",
cr = "Označi",
cl = "Seleccionar",
        },
        new langitem() {

           _i =  54, 
fr = "Impossible de charger la vignette", 
en = "Error while loading the vignette", 
cn = "加载插图时出错", 
sp = "Error en la carga de la miniatura",
cr = "Pogreška prilikom učitavanja naljepnice",
cl = "Error en la càrrega de la miniatura",
        },
        new langitem() {

           _i =  55, 
fr = "Un corps ne doit pas avoir d'objet parent", 
en = "A body must not have a parent", 
cn = "主体不能有父级", 
sp = "Un cuerpo no debe tener un objeto padre",
cr = "Tijelo ne može imati roditeljski dio",
cl = "Un cos no ha de tenir un objecte pare",
        },
        new langitem() {

           _i =  56, 
fr = "Chargement d'une géométrie", 
en = "Load a geometry", 
cn = "导入一个几何图形", 
sp = "Carga de una geometría",
cr = "Učitaj geometriju",
cl = "Càrrega d'una geometria",
        },
        new langitem() {

           _i =  57, 
fr = "Impossible de charger la géométrie", 
en = "Error while loading the geometry", 
cn = "加载几何图形时出错", 
sp = "Error de carga de la geometría",
cr = "Pogreška prilikom učitavanja geometrije",
cl = "Error de càrrega de la geometria",
        },
        new langitem() {

           _i =  58, 
fr = "Impossible de traiter la géométrie", 
en = "Error while post - processing the geometry", 
cn = "处理几何图形时出错", 
sp = "Error al realizar el post-procesamiento de la geometria",
cr = "Greška se dogodila prilikom učitavanja geometrije",
cl = "Error al realitzar el post-processament de la geometria",
        },
        new langitem() {

           _i =  59, 
fr = "Une géométrie doit avoir un objet parent", 
en = "A geometry must have a parent", 
cn = "几何体必须有父级", 
sp = "La geometría debe tener un objeto padre",
cr = "Geometrija mora imati roditeljski dio",
cl = "La geometria ha de tenir un objecte pare",
        },
        new langitem() {

           _i =  60, 
fr = "Une led doit avoir un objet parente", 
en = "A led must have a parent", 
cn = "led灯必须有父级", 
sp = "Un LED debe tener un objeto padre",
cr = "Led mora imati roditeljski dio",
cl = "Un LED ha de tenir un objecte pare",
        },
        new langitem() {

           _i =  61, 
fr = "Un capteur doit avoir un objet parent", 
en = "A sensor must have a parent", 
cn = "传感器必须有父级", 
sp = "Un sensor debe tener un objeto padre",
cr = "Senzor mora imati roditeljski dio",
cl = "Un sensor ha de tenir un objecte pare",
        },
        new langitem() {

           _i =  62, 
fr = "Cet objet doit avoir un objet parent", 
en = "This object must have a parent", 
cn = "这个对象必须有父级", 
sp = "Este objeto debe tener un objeto padre",
cr = "Ovaj objekt mora imati roditeljski dio",
cl = "Aquest objecte ha de tenir un objecte pare",
        },
        new langitem() {

           _i =  63, 
fr = "Une roue doit avoir un objet parent", 
en = "A wheel must have a parent", 
cn = "轮子必须有父级", 
sp = "Una rueda debe tener un objeto padre",
cr = "Kotač mora imati roditeljski dio",
cl = "Una roda ha de tenir un objecte pare",
        },
        new langitem() {

           _i =  64, 
fr = "Lance la simulation", 
en = "Run the simulation", 
cn = "运行仿真", 
sp = "Ejecutando la simulación",
cr = "Pokreni simulaciju",
cl = "Executant la simulació",
        },
        new langitem() {

           _i =  65, 
fr = "Retourne au menu principal", 
en = "Go back to the main menu", 
cn = "返回主菜单", 
sp = "Volver al menú principal",
cr = "Povratak na glavni izbornik",
cl = "Tornar a menú principal",
        },
        new langitem() {

           _i =  66, 
fr = "Propriétés, E/S", 
en = "Properties, I/Os", 
cn = "属性，输入/输出信号", 
sp = "Propiedades de E/S",
cr = "Postavke, ulazi/izlazi",
cl = "Propietats d'E/S",
        },
        new langitem() {

           _i =  67, 
fr = "Stoppe le programme", 
en = "Stop the program", 
cn = "停止程序", 
sp = "Detener el programa",
cr = "Zaustavi program",
cl = "Aturar el programa",
        },
        new langitem() {

           _i =  68, 
fr = "Autorise la sélection de l'objet en mode player", 
en = "Allow the selection of the system in player mode", 
cn = "运行模式下允许选择系统", 
sp = "Permite la selección del objeto en modo reproductor",
cr = "Dozvolite rad sustava u igračkom načinu rada",
cl = "Permet la selecció de l'objecte en mode reproductor",
        },
        new langitem() {

           _i =  69, 
fr = "Lance le programme pour le ou les systèmes", 
en = "Run the program for the system(s)", 
cn = "运行系统程序", 
sp = "Ejecutar el programa para el(los) dispositivo(s)",
cr = "Pokreni program za sustav(e)",
cl = "Executar el programa per al(s) dispositiu(s)",
        },
        new langitem() {

           _i =  70, 
fr = "Entrées sorties", 
en = "I/Os", 
cn = "输入/输出信号", 
sp = "Entradas/Salidas",
cr = "Ulazi/Izlazi",
cl = "Entrades / Sortides",
        },
        new langitem() {

           _i =  71, 
fr = "Propriétés du mode player", 
en = "Player mode properties", 
cn = "运行模式属性", 
sp = "Propiedades del modo de jugador",
cr = "Postavke igračkog načina rada",
cl = "Propietats del mode jugador",
        },
        new langitem() {
           _i =  72, 
fr = "Réinitialise la simulation", 
en = "Reset the simulation", 
cn = "重置仿真", 
sp = "Reiniciar la simulación",
cr = "Ponovno učitaj simulaciju",
cl = "Reiniciar la simulació",
        },
        new langitem() {

           _i =  73, 
fr = "Défini le langage de programmation du système", 
en = "Set the programing langage for the system", 
cn = "设置系统的编程语言", 
sp = "Definir el lenguaje de programación del dispositivo",
cr = "Izaberite programski jezik",
cl = "Definir el llenguatge de programació del dispositiu",
        },
        new langitem() {

           _i =  74, 
fr = "Quitte l'éditeur Scratch", 
en = "Quit Scratch editor", 
cn = "退出Scratch编辑器", 
sp = "Salir del editor de Scratch",
cr = "Zatvorite Scratch okruženje",
cl = "Sortir de l'editor de Scratch",
        },
        new langitem() {

           _i =  75, 
fr = "Programme avec Scratch", 
en = "Program with Scratch", 
cn = "使用Scratch编程", 
sp = "Programar con Scratch",
cr = "Programiraj u Scratch-u",
cl = "Programar amb Scratch",
        },
        new langitem() {

           _i =  76, 
fr = "Autorise la programmation avec Python pour le système en mode player", 
en = "Allow the system to be programmed with Python in player mode", 
cn = "运行模式下允许对系统进行Python编程", 
sp = "Permitir que el dispositivo se programe con Phyton en modo reproductor",
cr = "Omogućite da se sustav može programirati u Python-u ",
cl = "Permetre que el dispositiu es programi amb Phyton en mode reproductor",
        },
        new langitem() {

           _i =  77, 
fr = "Lance le programme", 
en = "Run the program", 
cn = "运行程序", 
sp = "Ejecutar el programa",
cr = "Pokreni program",
cl = "Executar el programa",
        },
        new langitem() {

           _i =  78, 
fr = "Zoom sur le ou les systèmes", 
en = "Fit to view system(s)", 
cn = "切换最佳视角", 
sp = "Zoom en el(los) sistema(s)",
cr = "Prilagodi da bi vidio sustav(e)",
cl = "Zoom al(s) sistema(es)",
        },
        new langitem() {

           _i =  79, 
fr = "Change de gizmo", 
en = "Siwtch from gizmos", 
cn = "转换小控件", 
sp = "Cambiar artilugio",
cr = "Prebaci se iz gizmosa",
cl = "Canviar artefacte",
        },
        new langitem() {

           _i =  80, 
fr = "Stoppe la simulation", 
en = "Stop the simulation", 
cn = "停止仿真", 
sp = "Detener la simulación",
cr = "Zaustavi simulaciju",
cl = "Aturar la simulació",
        },
        new langitem() {

           _i =  81, 
fr = "Physique", 
en = "Physic", 
cn = "物理属性设置", 
sp = "Física",
cr = "Fizički",
cl = "Física",
        },

        new langitem() {

           _i =  82, 
fr = "Transformations", 
en = "Transform", 
cn = "坐标及尺寸设置", 
sp = "Transformaciones",
cr = "Preoblikovanje",
cl = "Transformacions",
        },
        new langitem() {

           _i =  83, 
fr = "Positionne le système", 
en = "Set the system position", 
cn = "设置系统位置", 
sp = "Establecer la posición del dispositivo",
cr = "Podesi položaj sustava",
cl = "Establir la posició del dispositiu",
        },
        new langitem() {

           _i =  84, 
fr = "Ouvre une scène depuis le cloud", 
en = "Open a scene from the cloud", 
cn = "从云端打开场景", 
sp = "Abrir un escenario de la nube",
cr = "Otvori vježbu iz oblaka",
cl = "Obrir un escenari del núvol",
        },
        new langitem() {

           _i =  85, 
fr = "Charge un programme depuis le cloud pour le ou les systèmes", 
en = "Load a program from the cloud for the system(s)", 
cn = "从云端为系统加载程序", 
sp = "Cargar un programa desde la nube para el(los) dispositivo(s)",
cr = "Učitaj program iz oblaka za sustav(e)",
cl = "Carregar un programa des del núvol per al(s) dispositiu(s)",
        },
        new langitem() {

           _i =  86, 
fr = "Sauvegarde un programme dans le cloud", 
en = "Save a program to the cloud", 
cn = "保存程序到云端", 
sp = "Guardar el programa en la nube",
cr = "Spremi program u oblak",
cl = "Desar el programa en el núvol",
        },
        new langitem() {

           _i =  87, 
fr = "Bascule en mode \"édition\"", 
en = "Switch to editor mode", 
cn = "切换至编辑模式", 
sp = "Cambiar al modo editor",
cr = "Prebaci na uređivački način rada",
cl = "Canviar a mode editor",
        },
        new langitem() {

           _i =  88, 
fr = "Bascule en mode \"player\"", 
en = "Switch to player mode", 
cn = "切换至运行模式", 
sp = "Cambiar al modo jugador",
cr = "Prebaci na igrački način rada",
cl = "Canviar a mode jugador",
        },
        new langitem() {

           _i =  89, 
fr = "Clone le ou les systèmes", 
en = "Duplicate system(s)", 
cn = "复制系统", 
sp = "Duplicar dispositivo(s)",
cr = "Udvostruči sustav(e)",
cl = "Duplicar dispositiu(s)",
        },
        new langitem() {

           _i =  90, 
fr = "Identifiant", 
en = "ID", 
cn = "ID/名称", 
sp = "ID",
cr = "ID",
cl = "ID",
        },
        new langitem() {

           _i =  91, 
fr = "Autorise l'attache de la caméra au système en mode player", 
en = "Allow the camera to be attached to the system in player mode", 
cn = "运行模式下允许摄像机连接到系统", 
sp = "Permitir que la cámara se conecte al dispositivo en modo reproductor",
cr = "Dopustite kameri da se priključi na sustav u igračkom načinu rada",
cl = "Permetre que la càmera es connecti al dispositiu en mode reproductor",
        },
        new langitem() {

           _i =  92, 
fr = "Sauvegarde la scène en cours dans le cloud", 
en = "Save the current scene to the cloud", 
cn = "将当前场景保存到云端", 
sp = "Salvar el escenario actual en la nube",
cr = "Spremi trenutnu vježbu u oblak",
cl = "Desar l'escenari actual en el núvol",
        },
        new langitem() {

           _i =  93, 
fr = "Programme avec Python", 
en = "Program with Python", 
cn = "使用Python编程", 
sp = "Programar con Phyton",
cr = "Programiraj u Python-u",
cl = "Programar amb Phyton",
        },
        new langitem() {

           _i =  94, 
fr = "Crée une nouvelle scène : efface la scène en cours", 
en = "Create a new scene : erase the current scene", 
cn = "创建新场景：删除当前场景", 
sp = "Crear un escenario: borrar el escenario actual",
cr = "Stvori novu vježbu : izbriši trenutnu vježbu",
cl = "Crear un escenari: esborrar l'escenari actual",
        },
        new langitem() {

           _i =  95, 
fr = "Autorise la programmation avec Scratch pour le système en mode player", 
en = "Allow the system to be programmed with Scratch in player mode", 
cn = "运行模式下允许对系统进行Scratch编程", 
sp = "Permitir la programación del dispositivo con Scratch en modo reproductor",
cr = "Dopustite da se sustav programira u Scratch-u u igračkom načinu rada",
cl = "Permetre la programació del dispositiu amb Scratch en mode reproductor",
        },
        new langitem() {

           _i =  96, 
fr = "Réintialise la simulation", 
en = "Reset the simulation", 
cn = "重置仿真", 
sp = "Reiniciar la programación",
cr = "Ponovno pokreni simulaciju",
cl = "Reiniciar la programació",
        },
        new langitem() {

           _i =  97, 
fr = "Efface l'élément sélectionné", 
en = "Delete the selected item", 
cn = "删除选定项目", 
sp = "Borrar el elemento seleccionado",
cr = "Izbriši označenu stavku",
cl = "Esborrar l'element seleccionat",
        },
        new langitem() {

           _i =  98, 
fr = "Sauvegarde le système", 
en = "Save the device", 
cn = "保存设备", 
sp = "Guardar el sistema",
cr = "Spremi uređaj",
cl = "Desar el sistema",
        },
        new langitem() {

           _i =  99, 
fr = "Normalise l'objet sélectionné", 
en = "Normalize the selected objet", 
cn = "规范选定对象", 
sp = "Normalizar el objeto seleccionado",
cr = "Sredi označeni objekt",
cl = "Normalitzar l'objecte seleccionat",
        },
        new langitem() {

           _i =  100, 
fr = "Quitte l'éditeur de systeme", 
en = "Quit the device editor", 
cn = "退出设备编辑器", 
sp = "Salir del editor de sistemas",
cr = "Zatvori uređivač za uređaj",
cl = "Sortir de l'editor de sistemes",
        },
        new langitem() {

           _i =  101, 
fr = "Normalise l'élément sélectionné", 
en = "Normalize the selected item", 
cn = "规范选定项目", 
sp = "Normalizar el objeto seleccionado",
cr = "Normaliziraj odabranu stavku",
cl = "Normalitzar l'objecte seleccionat",
        },
        new langitem() {

           _i =  102, 
fr = "Duplique l'élément sélectionné", 
en = "Duplicate the selected item", 
cn = "复制选定项目", 
sp = "Duplicar el elemento",
cr = "Dupliciraj odabranu stavku",
cl = "Duplicar l'element",
        },
        new langitem() {

           _i =  103, 
fr = "Charge un système", 
en = "Load a device", 
cn = "载入一个设备", 
sp = "Cargar un sistema",
cr = "Učitaj uređaj",
cl = "Carregar un sistema",
        },
        new langitem() {

           _i =  104, 
fr = "Crée un nouveau système", 
en = "Create a new device", 
cn = "创建一个新设备", 
sp = "Cargar un nuevo sistema",
cr = "Stvori novi uređaj",
cl = "Carregar un nou sistema",
        },
        new langitem() {

           _i =  105, 
fr = "Test le système", 
en = "Test the device", 
cn = "测试设备", 
sp = "Probar el sistema",
cr = "Ispitaj uređaj",
cl = "Provar el sistema",
        },
        new langitem() {

           _i =  106, 
fr = "Stoppe le test", 
en = "End the test", 
cn = "停止测试", 
sp = "Termina la prueba",
cr = "Završi test",
cl = "Acaba la prova",
        },
        new langitem() {
 
           _i =  107, 
fr = "Active le mode manuel", 
en = "Activate manual mode", 
cn = "激活手动模式", 
sp = "Activar el modo manual",
cr = "Aktiviraj ručni način rada",
cl = "Activa el mode manual",
        },
        new langitem() {

           _i =  108, 
fr = "Active le mode auto", 
en = "Activate auto mode", 
cn = "激活自动模式", 
sp = "Activar el modo automático",
cr = "Aktiviraj automatski način rada",
cl = "Activa el mode automàtic",
        },
        new langitem() {

           _i =  109, 
fr = "Ouvre la page de configuration", 
en = "Open the setup page", 
cn = "打开设置页面", 
sp = "Abrir la página de configuración",
cr = "Otvori stranicu postavki",
cl = "Obrir la pàgina de configuració",
        },
        new langitem() {

           _i =  110, 
fr = "Lance l'éditeur de système", 
en = "Run the systems editor", 
cn = "运行系统编辑器", 
sp = "Ejecutar el editor de sistemas",
cr = "Pokreni uređivač sustava",
cl = "Executar l'editor de sistemes",
        },
        new langitem() {

           _i =  111, 
fr = "Lance l'éditeur de simulations", 
en = "Run the simulations editor", 
cn = "运行仿真编辑器", 
sp = "Ejecutar el editor de simulaciones",
cr = "Pokreni uređivač simulacija",
cl = "Executar l'editor de simulacions",
        },
        new langitem() {

           _i =  112, 
fr = "Lance l'éditeur de programme du système", 
en = "Run the program editor for the system", 
cn = "运行程序编辑系统", 
sp = "Ejecutar el editor de programa para el dispositivo",
cr = "Pokreni programski uređivač za sustav",
cl = "Executar l'editor de programa per al dispositiu",
        },
        new langitem() {

           _i =  113, 
fr = "Active ou désactive le mode plein écran", 
en = "Switch to or out fullscreen mode", 
cn = "进入或退出全屏模式", 
sp = "Activar o desactivar el modo pantalla completa",
cr = "Uključivanje ili isključivanje punog zaslona",
cl = "Activar o desactivar el mode pantalla completa",
        },
        new langitem() {

           _i =  114, 
fr = "Retour vers la page de connexion", 
en = "Return to the login page", 
cn = "返回登陆页面", 
sp = "Volver a la página de inicio de sesión",
cr = "Povratak na stranicu za prijavu",
cl = "Tornar a la pàgina d'inici de sessió",
        },
        new langitem() {

           _i =  115, 
fr = "Lance le joueur de simulations", 
en = "Run the simulations player", 
cn = "运行仿真", 
sp = "Ejecutar el reproductor de simulaciones",
cr = "Pokreni igranje u simulaciji",
cl = "Executar el reproductor de simulacions",
        },
        new langitem() {

           _i =  116, 
fr = "Configure les utilisateurs", 
en = "Setup the users", 
cn = "设置用户", 
sp = "Configurar usuarios",
cr = "Postavljanje korisnika",
cl = "Establir els usuaris",
        },
        new langitem() {

           _i =  117, 
fr = "Demander une licence d'essai gratuite", 
en = "Request a free trial license", 
cn = "申请免费试用许可证", 
sp = "Solicitar una licencia de prueba gratuita",
cr = "Zatraži besplatnu probnu licencu",
cl = "Demana una llicència de prova gratuïta",
        },
        new langitem() {

           _i =  118, 
fr = "Importer", 
en = "Import", 
cn = "导入", 
sp = "Importar",
cr = "Uvoz",
cl = "Importa",
        },
        new langitem() {

           _i =  119, 
fr = "Ouvrir", 
en = "Open", 
cn = "开启", 
sp = "Abrir",
cr = "Otvori",
cl = "Obrir",
        },
        new langitem() {

           _i =  120, 
fr = "Supprimer ?", 
en = "Delete?", 
cn = "删除？", 
sp = "Borrar?",
cr = "Izbrisati?",
cl = "Esborrar?",
        },
        new langitem() {

           _i =  121, 
fr = "Oui", 
en = "Yes", 
cn = "是", 
sp ="Sí",
cr = "Da",
cl = "Sí",
        },
        new langitem() {

           _i =  122, 
fr = "Non", 
en = "No", 
cn = "否", 
sp = "?o",
cr = "Ne",
cl = "?O",
        },
        new langitem() {

           _i =  123, 
fr = "Partager", 
en = "Share", 
cn = "共享", 
sp ="Compartir",
cr = "Podijeli",
cl = "Compartir",
        },
        new langitem() {

           _i =  124, 
fr = "Recevoir un partage", 
en = "Receive a sharing", 
cn = "接收一个共享", 
sp = "Recibir una compartición",
cr = "Primanje dijeljenja",
cl = "Rebre una compartició",
        },
        new langitem() {

           _i =  125, 
fr = "Code de partage :", 
en = "Sharing code:", 
cn = "共享代码:", 
sp = "Compartir código",
cr = "Kôd dijeljenja:",
cl = "Compartir codi",
        },
        new langitem() {

           _i =  126, 
fr = "Envoyer par email", 
en = "Send by email", 
cn = "通过邮件发送", 
sp = "Enviar por email",
cr = "Pošaljite e-poštom",
cl = "Enviar per email",
        },
        new langitem() {

           _i =  127, 
fr = "Scène importée", 
en = "Scene has been imported", 
cn = "场景已经成功导入", 
sp ="Se ha importado el escenario",
cr = "Vježba je uvezena",
cl = "S'ha importat l'escenari",
        },
        new langitem() {

           _i =  128, 
fr = "L'import a échoué", 
en = "Import has failed", 
cn = "导入失败", 
sp = "Fallo en la importación",
cr = "Neuspješan uvoz",
cl = "Fallada en la importació",
        },
        new langitem() {

           _i =  129, 
fr = "Sélection d'une scène à partager", 
en = "Select a scene to share", 
cn = "选择一个将要分享的场景", 
sp = "Selecciona el escenario a compartir",
cr = "Odabir vježbe za dijeljenje",
cl = "Selecciona l'escenari a compartir",
        },
        new langitem() {

           _i =  130, 
fr = "Entrez le code de partage", 
en = "Enter the sharing code", 
cn = "进入共享代码", 
sp = "Introduce el código para compartir",
cr = "Upis kôda za dijeljenje",
cl = "Introdueix el codi per compartir",
        },
        new langitem() {

           _i =  131, 
fr = "Retourne au menu de configuration", 
en = "Go back to setup menu", 
cn = "返回设置菜单", 
sp = "Volver al menú de configuración",
cr = "Povratak na izbornik postavki",
cl = "Tornar a menú de configuració",
        },
        new langitem() {

           _i =  132, 
fr = "Licence accordée à", 
en = "License granted to", 
cn = "许可证授予", 
sp = "Licencia otorgada a",
cr = "Licenca odobrena na",
cl = "Llicència atorgada a",
        },
        new langitem() {

           _i =  133, 
fr = "Edition Premium", 
en = "Premium Edition", 
cn = "高级版", 
sp = "Edición Premium",
cr = "Premium izdanje",
cl = "Edició Premium",
        },
        new langitem() {

           _i =  134, 
fr = "Edition Standard", 
en = "Standard Edition", 
cn = "标准版", 
sp ="Edición Estándar",
cr = "Standardno izdanje",
cl = "Edició Estàndard",
        },
        new langitem() {

           _i =  135, 
fr = "Mode Player", 
en = "Player mode", 
cn = "运行模式", 
sp = "Modo jugador",
cr = "Igrački način rada",
cl = "Mode jugador",
        },
        new langitem() {

           _i =  136, 
fr = "Edition Un robot", 
en = "One robot Edition", 
cn = "基础版", 
sp = "Edición Un robot",
cr = "Izdanje Jedan robot",
cl = "Edició Un robot",
        },
        new langitem() {

           _i =  137, 
fr = "Mode Player Un robot", 
en = "Player mode One robot", 
cn = "单个机器人的运行模式", 
sp = "Modo reproductor Un robot",
cr = "Igrački način rada Jedan robot",
cl = "Mode reproductor Un robot",
        },
        new langitem() {

           _i =  138, 
fr = "Retourne à la page de connexion", 
en = "Go back to login page", 
cn = "返回登录界面", 
sp = "Volver a la página de inicio de sesión",
cr = "Povratak na stranicu za prijavu",
cl = "Tornar a la pàgina d'inici de sessió",
        },
        new langitem() {

           _i =  139, 
fr = "Très basse", 
en = "Very low", 
cn = "非常低", 
sp = "Muy bajo",
cr = "Veoma nisko",
cl = "Molt baix",
        },
        new langitem() {

           _i =  140, 
fr = "Basse", 
en = "Low", 
cn = "低", 
sp = "Bajo",
cr = "Nisko",
cl = "Baix",
        },
        new langitem() {

           _i =  141, 
fr = "Moyenne", 
en = "Medium", 
cn = "中等", 
sp ="Medio",
cr = "Srednje",
cl = "Medi",
        },
        new langitem() {

           _i =  142, 
fr = "Haute", 
en = "High", 
cn = "高", 
sp = "Alto",
cr = "Visoko",
cl = "Alt",
        },
        new langitem() {

           _i =  143, 
fr = "Très haute", 
en = "Very high", 
cn = "非常高", 
sp = "Muy alto",
cr = "Veoma visoko",
cl = "Molt alt",
        },
        new langitem() {

           _i =  144, 
fr = "Ultra", 
en = "Ultra", 
cn = "顶级", 
sp = "Ultra",
cr = "Ultra",
cl = "Ultra",
        },

        new langitem() {

           _i =  145, 
fr = "Eteint", 
en = "Turn off", 
sp = "apagar",
cn ="关闭",
cr = "Isključi",
cl = "apagar",
        },
        new langitem() {

           _i =  146, 
fr = "Allume", 
en = "Turn on", 
sp = "encender",
cn = "打开",
cr = "Uključi",
cl = "encendre",
        },
        new langitem() {

           _i =  147, 
fr = "Défini la couleur", 
en = "Set color", 
sp = "establecer color",
cn = "设置颜色",
cr = "Postavi boju",
cl = "establir color",
        },
        new langitem() {

           _i =  148, 
fr = "pour", 
en = "for", 
sp = "para",
cn = "for",
cr = "za",
cl = "per",
        },
        new langitem() {

           _i =  149, 
fr = "Rouge {V:100}%, Vert {V:100}%, Bleu {V:100}%", 
en = "Red {V:100}%, Green {V:100}%, Blue {V:100}%", 
sp ="Rojo {V: 100}%, Verde {V: 100}%, Azul {V: 100}%",
cn = "红 {V:100}%, 绿 {V:100}%, 蓝 {V:100}%",
cr = "Crvena {V:100}%, Zelena {V:100}%, Plava {V:100}%",
cl = "Vermell {V: 100}%, Verd {V: 100}%, Blau {V: 100}%",
        },
        new langitem() {

           _i =  150, 
fr = "Composante rouge", 
en = "Red component", 
cn = "红色元件",
cr = "Crvena komponenta",
cl = "sensor de distància",
        },
        new langitem() {

           _i =  151, 
fr = "Composante verte", 
en = "Green component", 
cn = "绿色元件",
cr = "Zelena komponenta",
cl = "",
        },
        new langitem() {

           _i =  152, 
fr = "Composante bleue", 
en = "Blue component", 
cn = "蓝色元件",
cr = "Plava komponenta",
cl = "",
        },
        new langitem() {

           _i =  153, 
fr = "Capteur de distance (valeur entre 0 et 1)", 
en = "Distance sensor (value between 0 and 1)", 
sp = "sensor de distancia",
cn = "距离传感器",
cr = "Senzor udaljenosti",
cl = "",
        },
        new langitem() {

           _i =  154, 
fr = "Vrai", 
en = "True", 
sp ="verdadero",
cn = "真",
cr = "Istinit",
cl = "veritable",
        },
        new langitem() {

           _i =  155, 
fr = "Faux", 
en = "False", 
sp = "falso",
cn = "假",
cr = "Lažan",
cl = "fals",
        },
        new langitem() {

           _i =  156, 
fr = "Ligne détectée", 
en = "Line detected", 
sp = "línea detectada",
cn = "检测边线",
cr = "Linija prepoznata",
cl = "línia detectada",
        },
        new langitem() {

           _i =  157, 
fr = "Objet détecté", 
en = "Object detected", 
sp = "Objeto detectado",
cn = "检测对象",
cr = "Objekt prepoznat",
cl = "Objecte detectat",
        },
        new langitem() {

           _i =  158, 
fr = "Défini la puissance du moteur", 
en = "Set motor power", 
sp = "establecer la potencia del motor",
cn = "设定电机功率",
cr = "Postavi snagu motora",
cl = "establir la potència del motor",
        },
        new langitem() {

           _i =  159, 
fr = "à", 
en = "to", 
sp = "a",
cn = "to",
cr = "na",
cl = "a",
        },
        new langitem() {

           _i =  160, 
fr = "Défi terminé !", 
en = "Challenge finished!", 
sp = "¡Desafío terminado!",
cn = "挑战完成！",
cr = "Vježba je završena!",
cl = "Desafiament acabat!",
        },
        new langitem() {

           _i =  161, 
fr = "Niveau", 
en = "Level", 
sp ="Nivel",
cn ="等级",
cr = "Zadatak",
cl = "Nivell",
        },
        new langitem() {

           _i =  162, 
fr = "terminé", 
en = "finished", 
sp ="terminado",
cn ="完成",
cr = "gotov",
cl = "acabat",
        },
        new langitem() {

           _i =  163, 
fr = "(édition...)", 
en = "(edit...)", 
sp = "(editar ...)",
cn = "(编辑...)",
cr = "(uredi...)",
cl = "(editar ...)",
        },
        new langitem() {

           _i =  164, 
fr = "Voulez-vous vraiment vous déconnecter ?", 
en = "Do you really want to logout?", 
cn ="确定退出？",
sp = "¿Realmente quieres cerrar sesión?",
cr = "Da li se stvarno želiš odjaviti?",
cl = "Realment vols tancar sessió?",
        },
        new langitem() {

           _i =  165, 
fr = "Effacer définitivement l'utilisateur", 
en = "Sure you want to delete user", 
cn = "确认删除用户",
sp = "Seguro que quieres eliminar el usuario",
cr = "Sigurno želite izbrisati korisnika",
cl = "Segur que vols eliminar l'usuari",
        },
        new langitem() {

           _i =  166, 
fr = "Tout effacer", 
en = "Delete all", 
cn = "全部删除",
sp = "Eliminar todo",
cr = "Izbrisati sve",
cl = "Eliminar tot",
        },
        new langitem() {

           _i =  167, 
fr = "Exporter", 
en = "Export", 
cn = "导出",
sp =" Exportar",
cr = "Izvoz",
cl = "Exportar",
        },

        new langitem() {
   
           _i =  168, 
fr = "Configure les groupes d'utilisateurs", 
en = "Setup the users groups", 
cn = "设置用户组",
sp = " Configurar los grupos de usuarios",
cr = "Postavljanje korisničkih grupa",
cl = "Configurar els grups d'usuaris",
        },
        new langitem() {

           _i =  169, 
fr = "Filtre", 
en = "Filter", 
cn = "过滤器",
sp = " Filtro",
cr = "Filter",
cl = "Filtre",
        },
        new langitem() {

           _i =  170, 
fr = "Enregistrement d'un fichier texte", 
en = "Save a text file", 
cn = "保存文本文件",
sp = " Guardar un archivo de texto",
cr = "Spremite tekstualnu datoteku",
cl = "Desar un fitxer de text",
        },
        new langitem() {
 
           _i =  171, 
fr = "Nom(s) des scènes", 
en = "Scenes name(s)", 
cn = "场景名称",
sp = " Nombre(s) de escenario(s)",
cr = "Naziv(i) vježbe",
cl = "Nom(s) d'escenari(s)",
        },
        new langitem() {
 
           _i =  172, 
fr = "Editeur de scènes", 
en = "Scenes editor", 
cn = "场景编辑器",
sp = " Editor de escenarios",
cr = "Uređivanje vježbi",
cl = "Editor d'escenaris",
        },
        new langitem() {
 
           _i =  173, 
fr = "Editeur de systèmes", 
en = "Devices editor", 
cn = "设备编辑器",
sp = " Editor de sistemas",
cr = "Uređivanje uređaja",
cl = "Editor de sistemes",
        },
        new langitem() {

           _i =  174, 
fr = "Effacer définitivement le groupe", 
en = "Really delete the group", 
cn = "确认删除该组",
sp = " Eliminar definitivamente el grupo",
cr = "Stvarno izbrisati grupu",
cl = "Eliminar definitivament el grup",
        },
        new langitem() {
 
           _i =  175, fr = "Ecraser", en = "Overwrite", cn = "覆盖", sp="", cl="", cr="Pisati preko",
        },
        new langitem() {
 
           _i =  176, fr = "Le fichier est en lecture seule", en = "The file is read-only", cn = "文件是只读的", sp="", cl="", cr="Datoteka je samo za čitanje",
        },
        new langitem() {
 
           _i =  177, fr = "Chargement de la liste des scènes", en = "Loading scenes list", cn = "加载场景列表", sp="", cl="", cr="Učitavanje popisa vježbi",
        },
        new langitem() {
 
           _i =  178,
fr = "Chargement de la liste des programmes", 
en = "Loading programs list", 
cn = "加载程序列表", 
sp="", 
cl="", 
cr="Učitavanje popisa programa",
        },
        new langitem() {
 
           _i =  179, 
fr = "Défini l'angle en degrés", 
en = "Set angle (degrees)", 
cn = "设置角度 (度)", 
sp="", 
cl="", 
cr="",
        },
        new langitem() {

           _i =  180, 
fr = "Variables",
 en = "Variables", 
cn = "变量",
sp="", 
cl="", 
cr="Varijable",
        },
        new langitem() {
 
           _i =  181, 
fr = "Echec de l'initialisation de la session multi utilisateurs", 
en = "Online multi users session initialization failed", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {
 
           _i =  182, 
fr = "Vous devez disposer d'une licence Premium pour activer le mode multi utilisateurs en ligne", 
en = "You must use a Premium license to use the online multi users mode", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {
 
           _i =  183, 
fr = "Echec de l'initialisation de la session multi utilisateurs: plus de slot disponible sur le serveur", 
en = "Online multi users session initialization failed: no more slot available on server", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  184, 
fr = "Echec de l'initialisation de la session multi utilisateurs: pas de réponse du serveur", 
en = "Online multi users session initialization failed: no answer from server", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {
 
           _i =  185, 
fr = "Votre licence est encore active pour",
 en = "Your license is still active during", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  186, 
fr = "jours", 
en = "days", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  187, 
fr = "Demande de renouvellement", 
en = "Renewal request", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  188, 
fr = "Code simulation multi utilisateurs :", 
en = "Multi users simulation code:", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {
 
           _i =  189, 
fr = "Code simulation multi utilisateurs", 
en = "Multi users simulation code", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  190, 
fr = "Code de session multi utilisateurs non valide", 
en = "Multi users session code is not valid", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {
 
           _i =  191, 
fr = "Le code de partage est erronné", 
en = "The sharing code is not valid", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  192, 
fr = "Impossible de rejoindre la session multi utilisateurs:", 
en = "Cannot reach the multi users session:", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  193, 
fr = "le nombre maximum d'utilisateurs est déjà atteint", 
en = "The maximum number of users is already reached", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  194, 
fr = "Connexion à la session multi utilisateurs et chargement de la scène", 
en = "Connecting to multi users session and scene downloading", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  195, 
fr = "Echec à la connexion à la session multi utilisateurs: pas de réponse du serveur", 
en = "Online multi users session connection failed: no answer from server", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  196, 
fr = "Echec à la connexion à la session multi utilisateurs", 
en = "Online multi users session connection failed", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  197, 
fr = "La connexion avec le serveur multi utilisateurs a été interrompue", 
en = "The connection with the multi users server has been stopped", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  198, 
fr = "Pseudonyme", 
en = "Alias", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  199, 
fr = "Non connecté", 
en = "Not connected", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  200, 
fr = "Entrez l'URL du serveur (serveur local si vide) :", 
en = "Enter the URL of the server (local server if void):", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {

           _i =  201, 
fr = "URL", 
en = "URL", 
cn = "", 
sp="", cl="", cr="",
        },
        new langitem() {
 
           _i =  202, 
fr = "URL non valide", 
en = "Invalid URL", 
cn = "", 
sp="", cl="", cr="",
        },


        new langitem()
        {
   
           _i = 10000,
fr = @"Evènements#6#00bfff
Contrôle#7#19abff
Opérateurs#8#59c059
Mise au point#200#808080",
en = @"Events#6#00bfff
Control#7#19abff
Operators#8#59c059
Debug#200#808080",
cn = @"事件#6#00bfff
控制#7#19abff
操作符#8#59c059
调试#200#808080",
sp = @"Eventos#6#00bfff
Controlar#7#19abff
Operadores#8#59c059
Depurar#200#808080",
cr = @"Događaji#6#00bfff
Upravljanje#7#19abff
Operatori#8#59c059
Prikaži#200#808080",
cl = @" Esdeveniments#6#00bfff
controlar#7#19abff
Operadors#8#59c059
Depurar#200#808080",
},
        new langitem()
        {
 
           _i = 10001, fr = @"starter#6#6000001#Quand le programme démarre#006080#00bfff
starter#6#6000002#Quand la touche {V[espace;haut;bas;droite;gauche;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espace} est pressée#006080#00bfff
starter#6#6000003#Quand la touche {V[espace;haut;bas;droite;gauche;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espace} est relâchée#006080#00bfff
forever#7#7000002#Pour toujours{2:^}#105080#19abff
if#7#7000003#Si {B} alors#105080#19abff
ifelse#7#7000004#Si {B} alors{2:autrement}#105080#19abff
bvalue#8#8000006#{V} < {V}#306030#59c059
bvalue#8#8000007#{V} = {V}#306030#59c059
bvalue#8#8000008#{V} > {V}#306030#59c059
value#8#8000002#{V} + {V}#306030#59c059
bvalue#8#8000009#{B} et {B}#306030#59c059
bvalue#8#800000a#{B} ou {B}#306030#59c059
bvalue#8#800000b#non {B}#306030#59c059
value#8#8000003#{V} - {V}#306030#59c059
value#8#8000004#{V} * {V}#306030#59c059
value#8#8000005#{V} / {V}#306030#59c059
value#8#800000c#Valeur aléatoire entre {V:0} et {V:100}#306030#59c059
regular#7#7000001#Attendre {V:1} secondes#105080#19abff
regular#7#7000005#Attendre jusqu'à {B}#105080#19abff
loop#7#7000006#répéter jusqu'à {B}{2:^}#105080#19abff
loop#7#7000007#Répéter {V} fois{2:^}#105080#19abff
regular#200#fff0001#Ouvrir la console#404040#808080
regular#200#fff0002#Fermer le console#404040#808080
regular#200#fff0003#Afficher {V}#404040#808080",
en = @"starter#6#6000001#When starts up#006080#00bfff
starter#6#6000002#When {V[space;up;down;right;left;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:space} key is pressed#006080#00bfff
starter#6#6000003#When {V[space;up;down;right;left;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:space} key is released#006080#00bfff
forever#7#7000002#Forever{2:^}#105080#19abff
if#7#7000003#If {B} then#105080#19abff
ifelse#7#7000004#If {B} then{2:else}#105080#19abff
bvalue#8#8000006#{V} < {V}#306030#59c059
bvalue#8#8000007#{V} = {V}#306030#59c059
bvalue#8#8000008#{V} > {V}#306030#59c059
bvalue#8#8000009#{B} and {B}#306030#59c059
bvalue#8#800000a#{B} or {B}#306030#59c059
bvalue#8#800000b#not {B}#306030#59c059
value#8#8000002#{V} + {V}#306030#59c059
value#8#8000003#{V} - {V}#306030#59c059
value#8#8000004#{V} * {V}#306030#59c059
value#8#8000005#{V} / {V}#306030#59c059
value#8#800000c#Random value between {V:0} and {V:100}#306030#59c059
regular#7#7000001#Wait {V:1} seconds#105080#19abff
regular#7#7000005#Wait until {B}#105080#19abff
loop#7#7000006#Repeat until {B}{2:^}#105080#19abff
loop#7#7000007#Repeat {V} times{2:^}#105080#19abff
regular#200#fff0001#Open console#404040#808080
regular#200#fff0002#Close console#404040#808080
regular#200#fff0003#Print {V}#404040#808080",
cn = @"starter#6#6000001#当启动时#006080#00bfff
starter#6#6000002#当 {V[space;up;down;right;left;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:space} 键被按下时#006080#00bfff
starter#6#6000003#当 {V[space;up;down;right;left;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:space} 键松开时#006080#00bfff
forever#7#7000002#永久{2:^}#105080#19abff
if#7#7000003#If {B} then#105080#19abff
ifelse#7#7000004#If {B} then{2:else}#105080#19abff
bvalue#8#8000006#{V} < {V}#306030#59c059
bvalue#8#8000007#{V} = {V}#306030#59c059
bvalue#8#8000008#{V} > {V}#306030#59c059
bvalue#8#8000009#{B} and {B}#306030#59c059
bvalue#8#800000a#{B} or {B}#306030#59c059
bvalue#8#800000b#not {B}#306030#59c059
value#8#8000002#{V} + {V}#306030#59c059
value#8#8000003#{V} - {V}#306030#59c059
value#8#8000004#{V} * {V}#306030#59c059
value#8#8000005#{V} / {V}#306030#59c059
value#8#800000c#随机值介于 {V:0} 到 {V:100} 之间#306030#59c059
regular#7#7000001#等待 {V:1} 秒#105080#19abff
regular#7#7000005#等待 直到 {B}#105080#19abff
loop#7#7000006#重复直到 {B}{2:^}#105080#19abff
loop#7#7000007#重复 {V}（按次数）{2:^}#105080#19abff
regular#200#fff0001#打开控制台#404040#808080
regular#200#fff0002#关必控制台#404040#808080
regular#200#fff0003#打印 {V}#404040#808080",
sp = @"starter#6#6000001#al iniciar#006080#00bfff
starter#6#6000002#al presionar tecla {V[espacio;flecha arriba;flecha abajo;flecha derecha;flecha izquierda;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espacio}#006080#00bfff
starter#6#6000003#al liberar la tecla {V[espacio;flecha arriba;flecha abajo;flecha derecha;flecha izquierda;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espacio}#006080#00bfff
forever#7#7000002#por siempre{2:^}#105080#19abff
if#7#7000003#si {B} entonces#105080#19abff
ifelse#7#7000004#si {B} entonces{2:si no}#105080#19abff
bvalue#8#8000006#{V} < {V}#306030#59c059
bvalue#8#8000007#{V} = {V}#306030#59c059
bvalue#8#8000008#{V} > {V}#306030#59c059
bvalue#8#8000009#{B} y {B}#306030#59c059
bvalue#8#800000a#{B} o {B}#306030#59c059
bvalue#8#800000b#no {B}#306030#59c059
value#8#8000002#{V} + {V}#306030#59c059
value#8#8000003#{V} - {V}#306030#59c059
value#8#8000004#{V} * {V}#306030#59c059
value#8#8000005#{V} / {V}#306030#59c059
value#8#800000c#número aleatorio entre {V:0} y {V:100}#306030#59c059
regular#7#7000001#esperar {V:1} segundos#105080#19abff
regular#7#7000005#esperar hasta que {B}#105080#19abff
loop#7#7000006#repetir hasta que {B}{2:^}#105080#19abff
loop#7#7000007#repetir {V} veces{2:^}#105080#19abff
regular#200#fff0001#abrir consola#404040#808080
regular#200#fff0002#cerrar consola#404040#808080
regular#200#fff0003#Imprimir {V}#404040#808080",
cr = @"starter#6#6000001#Kada se pokrene#006080#00bfff
starter#6#6000002#Kada {V[razmak;gore;dolje;desno;lijevo;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:razmak} tipka je pritisnuta#006080#00bfff
starter#6#6000003#Kada {V[razmak;gore;dolje;desno;lijevo;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:razmak} tipka je otpuštena#006080#00bfff
forever#7#7000002#Stalno ponavljaj{2:^}#105080#19abff
if#7#7000003#Ako {B} onda#105080#19abff
ifelse#7#7000004#Ako {B} onda{2:inače}   #105080#19abff
bvalue#8#8000006#{V} < {V}#306030#59c059
bvalue#8#8000007#{V} = {V}#306030#59c059
bvalue#8#8000008#{V} > {V}#306030#59c059
bvalue#8#8000009#{B} i {B}#306030#59c059
bvalue#8#800000a#{B} ili {B}#306030#59c059
bvalue#8#800000b#nije {B}#306030#59c059
value#8#8000002#{V} + {V}#306030#59c059
value#8#8000003#{V} - {V}#306030#59c059
value#8#8000004#{V} * {V}#306030#59c059
value#8#8000005#{V} / {V}#306030#59c059
value#8#800000c#Slučajan broj između {V:0} i {V:100}#306030#59c059
regular#7#7000001#Čekaj {V:1} sekundi#105080#19abff
regular#7#7000005#Čekaj dok nije {B}#105080#19abff
loop#7#7000006#Ponavljaj dok nije {B}{2:^}#105080#19abff
loop#7#7000007#Ponovi {V} puta{2:^}#105080#19abff
regular#200#fff0001#Otvori konzolu#404040#808080
regular#200#fff0002#Zatvori konzolu#404040#808080
regular#200#fff0003#Prikaži {V}#404040#808080",
cl = @"starter#6#6000001#A l'iniciar#006080#00bfff
starter#6#6000002#Al pressionar tecla {V[espai;fletxa amunt;fletxa avall;fletxa dreta;fletxa esquerra;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:Espai}#006080#00bfff
starter#6#6000003#A l'alliberar la tecla {V[espai;fletxa amunt;fletxa avall;fletxa dreta;fletxa esquerra;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:Espai}#006080#00bfff
forever#7#7000002#Per sempre {2:^}#105080#19abff
if#7#7000003#Si {B} llavors#105080#19abff
ifelse#7#7000004#Si {B} llavors{2: si no}#105080#19abff
bvalue#8#8000006#{V} < {V}#306030#59c059
bvalue#8#8000007#{V} = {V}#306030#59c059
bvalue#8#8000008#{V} > {V}#306030#59c059
bvalue#8#8000009#{B} i {B}#306030#59c059
bvalue#8#800000a#{B} o {B}#306030#59c059
bvalue#8#800000b#No {B}#306030#59c059
value#8#8000002#{V} + {V}#306030#59c059
value#8#8000003#{V} - {V}#306030#59c059
value#8#8000004#{V} * {V}#306030#59c059
value#8#8000005#{V} / {V}#306030#59c059
value#8#800000c#Nombre aleatori entre {V: 0} i {V: 100}#306030#59c059
regular#7#7000001#Esperar {V:1} segons#105080#19abff
regular#7#7000005#Esperar fins que {B}#105080#19abff
loop#7#7000006#Repetir fins que {B}{2: ^}#105080#19abff
loop#7#7000007#Repetir {V} vegades{2: ^}#105080#19abff
regular#200#fff0001#Obrir consola#404040#808080
regular#200#fff0002#Tancar consola#404040#808080
regular#200#fff0003#Imprimir {V}#404040#808080",
},
        new langitem()
        {
 
           _i = 10002,
fr = "mBot#2#ff6699",
en = "mBot#2#ff6699",
cn = "mBot#2#ff6699",
sp = "mBot#2#ff6699",
cr = "mBot#2#ff6699",
cl = "mBot#2#ff6699",

        },
        new langitem()
        {
 
           _i = 10003,
fr = @"regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff
regular#2#e000009#Led droite R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff
regular#2#e00000a#Led gauche R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff
bvalue#2#e000001#Capteur de ligne droit#706025#e6bf4c
bvalue#2#e000002#Capteur de ligne gauche#706025#e6bf4c
value#2#e000000#Distance capteur us en cm#706025#e6bf4c",
en = @"regular#2#e000008#Right mot. {V:100}% and Left. mot. {V:100}%#f06080#f0bfff
regular#2#e000009#Right led R{V:100}% G{V:0}% B{V:0}%#f06080#f0bfff
regular#2#e00000a#Left led R{V:100}% G{V:0}% B{V:0}%#f06080#f0bfff
bvalue#2#e000001#Right line sensor#706025#e6bf4c
bvalue#2#e000002#Left line sensor#706025#e6bf4c
value#2#e000000#Us sensor distance in cm#706025#e6bf4c",
cn = @"regular#2#e000008#右侧电机. {V:100}% & 左侧电机. {V:100}%#f06080#f0bfff
regular#2#e000009#右侧指示灯 红{V:100}% 绿{V:0}% 蓝{V:0}%#f06080#f0bfff
regular#2#e00000a#左侧指示灯 红{V:100}% 绿{V:0}% 蓝{V:0}%#f06080#f0bfff
bvalue#2#e000001#右侧边线传感器#706025#e6bf4c
bvalue#2#e000002#左侧边线传感器#706025#e6bf4c
value#2#e000000#距离传感器（检测单位为厘米）#706025#e6bf4c",
sp = @"regular#2#e000008#motor derecha {V: 100}% y motor izquierda{V: 100}%#f06080#f0bfff
regular#2#e000009#Led derecha R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff
regular#2#e00000a#Led izquierda R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff
bvalue#2#e000001#Sensor de línea derecha#706025#e6bf4c
bvalue#2#e000002#Sensor de línea izquierda#706025#e6bf4c
value#2#e000000#Distancia del sensor de ultasonidos. En cm#706025#e6bf4c",
cr = @"regular#2#e000008#Desni motor {V:100}% i lijevi motor {V:100}%#f06080#f0bfff
regular#2#e000009#Desna LED C{V:100}% Z{V:0}% P{V:0}%#f06080#f0bfff
regular#2#e00000a#Lijeva LED C{V:100}% Z{V:0}% P{V:0}%#f06080#f0bfff
bvalue#2#e000001#Desni senzor linije#706025#e6bf4c
bvalue#2#e000002#Lijevi senzor linije#706025#e6bf4c
value#2#e000000#US senzor udaljenosti u cm#706025#e6bf4c",
cl = @"regular#2#e000008#motor dreta {V: 100}% i motor esquerra {V: 100}%#f06080#f0bfff
regular#2#e000009#Led dreta R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff
regular#2#e00000a#Led esquerra R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff
bvalue#2#e000001#Sensor de línia dreta#706025#e6bf4c
bvalue#2#e000002#Sensor de línia esquerra#706025#e6bf4c
value#2#e000000#Distància de el sensor de ultasonidos. En cm#706025#e6bf4c",
        },
        new langitem()
        {
 
           _i = 10004,
fr = "Tello#2#ff6699",
en = "Tello#2#ff6699",
cn = "Tello#2#ff6699",
sp = "Tello#2#ff6699",
cr = "Tello#2#ff6699",
cl = "Tello#2#ff6699",

        },
        new langitem()
        {
 
           _i = 10005,
fr = @"regular#2#e000000#Décoller#000000#101010
regular#2#e000001#Attérir#000000#101010
regular#2#e000003#Monter {V:50}cm#000000#101010
regular#2#e000004#Descendre {V:50}cm#000000#101010
regular#2#e000005#Aller à gauche {V:50}cm#000000#101010
regular#2#e000006#Aller à droite {V:50}cm#000000#101010
regular#2#e000007#Avancer {V:50}cm#000000#101010
regular#2#e000008#Reculer {V:50}cm#000000#101010
regular#2#e000009#Tourner {V:90}degrés sens horaire#000000#101010
regular#2#e00000a#Tourner {V:90}degrés sens anti horaire#000000#101010
regular#2#e00000b#Aller vers le the mission pad x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010
value#2#e00000c#Valeur de {V[Position X;Position Y;Position Z;Rotation;Vitesse X;Vitesse Y;Vitesse Z;Vitesse rotation]:Position Y}#202020#c0c0c0",
en = @"regular#2#e000000#Take off#000000#101010
regular#2#e000001#Land#000000#101010
regular#2#e000003#Fly up {V:50}cm#000000#101010
regular#2#e000004#Fly down {V:50}cm#000000#101010
regular#2#e000005#Fly left {V:50}cm#000000#101010
regular#2#e000006#Fly right {V:50}cm#000000#101010
regular#2#e000007#Fly forward {V:50}cm#000000#101010
regular#2#e000008#Fly backward {V:50}cm#000000#101010
regular#2#e000009#Rotate {V:90}degree clockwise#000000#101010
regular#2#e00000a#Rotate {V:90}degree counter clockwise#000000#101010
regular#2#e00000b#Fly to the mission pad x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010
value#2#e00000c#Value of {V[Position X;Position Y;Position Z;Rotation;Speed X;Speed Y;Speed Z;Rotation speed]:Position Y}#202020#c0c0c0",
cn = @"regular#2#e000000#起飞#000000#101010
regular#2#e000001#着陆#000000#101010
regular#2#e000003#向上飞行 {V:50}cm#000000#101010
regular#2#e000004#向下飞行 {V:50}cm#000000#101010
regular#2#e000005#向左飞行 {V:50}cm#000000#101010
regular#2#e000006#向右飞行 {V:50}cm#000000#101010
regular#2#e000007#向前飞行 {V:50}cm#000000#101010
regular#2#e000008#向后飞行 {V:50}cm#000000#101010
regular#2#e000009#顺时针旋转 {V:90}#000000#101010
regular#2#e00000a#逆时针旋转 {V:90}#000000#101010
regular#2#e00000b#飞行到任务点 x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010
value#2#e00000c#Value of {V[Position X;Position Y;Position Z;Rotation;Speed X;Speed Y;Speed Z;Rotation speed]:Position Y}#202020#c0c0c0",
sp = @"regular#2#e000000#Despegar#000000#101010
regular#2#e000001#Tierra#000000#101010
regular#2#e000003#Volar hacia arriba {V: 50} cm#000000#101010
regular#2#e000004#Volar hacia abajo {V: 50} cm#000000#101010
regular#2#e000005#Volar a la izquierda {V: 50} cm#000000#101010
regular#2#e000006#Volar a la derecha {V: 50} cm#000000#101010
regular#2#e000007#Volar hacia adelante {V: 50} cm#000000#101010
regular#2#e000008#Volar hacia atrás {V: 50} cm#000000#101010
regular#2#e000009#Girar {V: 90} grados en sentido horario#000000#101010
regular#2#e00000a#Gire {V: 90} grados en sentido antihorario#000000#101010
regular#2#e00000b#Vuela a la plataforma de la misión x {V: 50} cm y {V: 50} cm z {V: 50} cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010
value#2#e00000c#Value of {V[Position X;Position Y;Position Z;Rotation;Speed X;Speed Y;Speed Z;Rotation speed]:Position Y}#202020#c0c0c0",
cr = @"regular#2#e000000#Poleti#000000#101010
regular#2#e000001#Sleti#000000#101010
regular#2#e000003#Leti gore {V:50}cm#000000#101010
regular#2#e000004#Leti dolje {V:50}cm#000000#101010
regular#2#e000005#Leti lijevo {V:50}cm#000000#101010
regular#2#e000006#Leti desno {V:50}cm#000000#101010
regular#2#e000007#Leti naprijed {V:50}cm#000000#101010
regular#2#e000008#Leti unatrag {V:50}cm#000000#101010
regular#2#e000009#Rotiraj se {V:90}stupnjeva u smjeru kazaljke na satu#000000#101010
regular#2#e00000a#Rotiraj se {V:90}stupnjeva u smjeru suprotnom od kazaljke na satu#000000#101010
regular#2#e00000b#Leti do misije x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010
value#2#e00000c#Value of {V[Position X;Position Y;Position Z;Rotation;Speed X;Speed Y;Speed Z;Rotation speed]:Position Y}#202020#c0c0c0",
cl = @"regular#2#e000000#Enlairar#000000#101010
regular#2#e000001#Terra#000000#101010
regular#2#e000003#Volar cap amunt {V: 50} cm#000000#101010
regular#2#e000004#Volar cap avall {V: 50} cm#000000#101010
regular#2#e000005#Volar a l'esquerra {V: 50} cm#000000#101010
regular#2#e000006#Volar a la dreta {V: 50} cm#000000#101010
regular#2#e000007#Volar cap endavant {V: 50} cm#000000#101010
regular#2#e000008#Volar cap enrere {V: 50} cm#000000#101010
regular#2#e000009#Girar {V: 90} graus en sentit horari#000000#101010
regular#2#e00000a#Gireu {V: 90} graus en sentit antihorari#000000#101010
regular#2#e00000b#Vola a la plataforma de la missió x {V: 50} cm i {V: 50} cm z {V: 50} cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010
value#2#e00000c#Value of {V[Position X;Position Y;Position Z;Rotation;Speed X;Speed Y;Speed Z;Rotation speed]:Position Y}#202020#c0c0c0",
        },
        new langitem()
        {
 
           _i = 10006,
fr = "Anges et démons#2#ff6699",
en = "Angel and Daemon#2#ff6699",
cn = "Angel and Daemon#2#ff6699",
sp = "Ángel y demonio#2#ff6699",
cr = "Anđeli i Demoni#2#ff6699",
cl = "Àngel i demoni#2#ff6699",

        },
        new langitem()
        {
 
           _i = 10007,
fr = @"regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff
regular#2#e000007#Tirer un projectile#f06080#f0bfff
value#2#e000006#Distance à un ennemi en cm#f06080#f0bfff
value#2#e000005#Distance à autre chose qu'un ennemi en cm#f06080#f0bfff",
en = @"regular#2#e000008#Right mot. {V:100}% and Left. mot. {V:100}%#f06080#f0bfff
regular#2#e000007#Fire a projectile#f06080#f0bfff
value#2#e000006#Distance to an enemy in cm#f06080#f0bfff
value#2#e000005#Distance to something else than an enemy in cm#f06080#f0bfff",
cn = @"regular#2#e000008#右侧电机. {V:100}% & 左侧电机. {V:100}%#f06080#f0bfff
regular#2#e000007#发射炮弹#f06080#f0bfff
value#2#e000006#与敌人的距离（厘米）#f06080#f0bfff
value#2#e000005#与敌人以外东西的距离（厘米）#f06080#f0bfff",
sp = @"regular#2#e000008#motor derecha {V: 100}% y motor izquierda {V: 100}%#f06080#f0bfff
regular#2#e000007#Dispara un proyectil#f06080#f0bfff
value#2#e000006#Distancia a un enemigo en cm#f06080#f0bfff
value#2#e000005#Distancia a algo más que un enemigo en cm#f06080#f0bfff",
cr = @"regular#2#e000008#Desni motor {V:100}% i lijevi motor {V:100}%#f06080#f0bfff
regular#2#e000007#Ispali projektil#f06080#f0bfff
value#2#e000006#Udaljenost od neprijatelja u cm#f06080#f0bfff
value#2#e000005#Udaljenost od nečega što nije neprijatelj u cm#f06080#f0bfff",
cl = @"regular#2#e000008#motor dreta {V: 100}% i motor esquerra {V: 100}%#f06080#f0bfff
regular#2#e000007#Dispara un projectil#f06080#f0bfff
value#2#e000006#Distància a un enemic en cm#f06080#f0bfff
value#2#e000005#Distància a alguna cosa més que un enemic en cm#f06080#f0bfff",
        },
        new langitem()
        {
 
           _i = 10008,
fr = "Codey Rocky#2#ff6699",
en = "Codey Rocky#2#ff6699",
cn = "Codey Rocky#2#ff6699",
sp = "Codey Rocky#2#ff6699",
cr = "Codey Rocky#2#ff6699",
cl = "Codey Rocky#2#ff6699",

        },
        new langitem()
        {
 
           _i = 10009,
fr = @"regular#2#e000000#Afficher {V:hello} jusqu'à fait#803350#ff6699
regular#2#e000001#Effacer l'écran#803350#ff6699
regular#2#e000002#Mettre l'indicateur {V[rouge;vert;bleu]:rouge} à la valeur de couleur {V:255}#803350#ff6699
regular#2#e000003#{V[Avancer;Reculer;Tourner à droite;Tourner à gauche]:Avancer} à la puissance {V:50} %#805020#ff974c
regular#2#e000004#Stopper le mouvement#805020#ff974c
regular#2#e000005#Roue gauche à la puissance {V:50} % et roue droite à la puissance {V:50} %#805020#ff974c
value#2#e000006#intensité lumière réfléchie#706025#e6bf4c
value#2#e000007#intensité lumière IR réfléchie#706025#e6bf4c
value#2#e000008#valeur de la couleur {V[rouge;verte;bleue]:rouge} détectée#706025#e6bf4c",
en = @"regular#2#e000000#Show {V:hello} until done#803350#ff6699
regular#2#e000001#Clear screen#803350#ff6699
regular#2#e000002#Set the indicator {V[red;green;blue]:red} with color value {V:255}#803350#ff6699
regular#2#e000003#{V[Move forward;Move backward;Turn right;Turn left]:Move forward} at power {V:50} %#805020#ff974c
regular#2#e000004#Stop motion#805020#ff974c
regular#2#e000005#Left wheel at power {V:50} % and right wheel at power {V:50} %#805020#ff974c
value#2#e000006#reflected light intensity#706025#e6bf4c
value#2#e000007#reflected infrared light intensity#706025#e6bf4c
value#2#e000008#the {V[red;green;blue]:red} color value detected#706025#e6bf4c",
cn = @"regular#2#e000000#显示{V:hello} 直到完成#803350#ff6699
regular#2#e000001#清除屏幕#803350#ff6699
regular#2#e000002#设置颜色指标 {V[红;绿;蓝]:红} 数值格式 {V:255}#803350#ff6699
regular#2#e000003#{V[向前移动;向后移动;向右转;向左转]:向前移动} at 行走动力 {V:50} %#805020#ff974c
regular#2#e000004#停止运动#805020#ff974c
regular#2#e000005#左侧轮子功率 {V:50} % & 右侧轮子功率 {V:50} %#805020#ff974c
value#2#e000006#反射光的强度#706025#e6bf4c
value#2#e000007#反射红外光强度#706025#e6bf4c
value#2#e000008#检测到的颜色值 {V[红;绿;蓝]:红}#706025#e6bf4c",
sp = @"regular#2#e000000#Mostrar {V: hola} hasta que termine#803350#ff6699
regular#2#e000001#Borrar pantalla#803350#ff6699
regular#2#e000002#Configure el indicador {V[rojo;verde;azul]:rojo} con valor de color {V: 255}#803350#ff6699
regular#2#e000003#{V[Avanzar;Retroceder;Girar a la derecha;Girar a la izquierda]:Avanzar} en la potencia {V: 50}%#805020#ff974c
regular#2#e000004#Detener el movimiento#805020#ff974c
regular#2#e000005#Potencia rueda izquierda {V: 50}% y potencia rueda derecha {V: 50}%#805020#ff974c
value#2#e000006#intensidad de luz reflejada#706025#e6bf4c
value#2#e000007#intensidad de luz infrarroja reflejada#706025#e6bf4c
value#2#e000008#Valor de color {V[rojo;verde;azul]:rojo} detectado#706025#e6bf4c",
cr = @"regular#2#e000000#Prikaži {V:bok} dokle nije gotovo#803350#ff6699
regular#2#e000001#Očisti zaslon#803350#ff6699
regular#2#e000002#Postavi indikator {V[crvena;zelena;plava]:crvena} s vrijednoću boje {V:255}#803350#ff6699
regular#2#e000003#{V[Kreni naprijed;Kreni unazad;Skreni desno;Skreni lijevo]:Kreni naprijed} snagom {V:50} %#805020#ff974c
regular#2#e000004#Zaustavi kretanje#805020#ff974c
regular#2#e000005#Lijevi kotač vrti se snagom {V:50} % i desni kotač snagom {V:50} %#805020#ff974c
value#2#e000006#jačina odbijene svjetlosti#706025#e6bf4c
value#2#e000007#jačina odbijene infracrvene svjetlosti#706025#e6bf4c
value#2#e000008#{V[crvena;zelena;plava]:crvena} vrijednost boje prepoznata#706025#e6bf4c",
cl = @"regular#2#e000000#Mostra {V: hola} fins que acabi#803350#ff6699
regular#2#e000001#Esborrar pantalla#803350#ff6699
regular#2#e000002#Configureu l'indicador {V[vermell;verd;blau]:vermell} amb valor de color {V:255}#803350#ff6699
regular#2#e000003#{V[Avançar;Retrocedir;Girar a la dreta;Gira a l'esquerra]:Avançar} a la potència {V: 50}%#805020#ff974c
regular#2#e000004#Aturar el moviment#805020#ff974c
regular#2#e000005#Potència roda esquerra {V: 50}% i potència roda dreta {V: 50}%#805020#ff974c
value#2#e000006#Intensitat de llum reflectida#706025#e6bf4c
value#2#e000007#Intensitat de llum infraroja reflectida#706025#e6bf4c
value#2#e000008#Valor de color {V[vermell;verd;blau]:vermell} detectat#706025#e6bf4c",
        },
        new langitem()
        {
 
           _i = 10010,
fr = "Manager#2#ffffff",
en = "Manager#2#ffffff",
cn = "管理#2#ffffff",
sp = "Gestor#2#ffffff",
cr = "Upravitelj#2#ffffff",
cl = "Gestor#2#ffffff",

        },
        new langitem()
        {
 
           _i = 10011,
fr = @"value#2#e000000#Nombre de systèmes démarrés dans {V[$syslist$]}#202020#c0c0c0
regular#2#e000001#Démarrer des systèmes dans {V[$syslist$]}#202020#c0c0c0
regular#2#e000002#Stopper des systèmes dans {V[$syslist$]}#202020#c0c0c0
regular#2#e000004#Sélectionner les systèmes dans {V[$syslist$]}#202020#c0c0c0
regular#2#e000005#Cacher les systèmes dans {V[$syslist$]}#202020#c0c0c0
regular#2#e000006#Montrer les systèmes dans {V[$syslist$]}#202020#c0c0c0
value#2#e000003#Nombre de systèmes dans {V[$syslist$]} entrés en contact avec {V[$syslist$]}#202020#c0c0c0
regular#2#e000007#Définir le nombre d'étapes à {V:1}#202020#c0c0c0
regular#2#e000008#Définir le niveau {V:1} comme terminé#202020#c0c0c0
regular#2#e000009#Définir le défi comme perdu et afficher {V}#202020#c0c0c0
value#2#e00000a#Propriété {V[Position X;Position Y;Position Z]:Position Y} pour le système {V[$syslist$]}#202020#c0c0c0",
en = @"value#2#e000000#Number of started systems in {V[$syslist$]}#202020#c0c0c0
regular#2#e000001#Start systems in {V[$syslist$]}#202020#c0c0c0
regular#2#e000002#Stop systems in {V[$syslist$]}#202020#c0c0c0
regular#2#e000004#Select systems in {V[$syslist$]}#202020#c0c0c0
regular#2#e000005#Hide systems in {V[$syslist$]}#202020#c0c0c0
regular#2#e000006#Show systems in {V[$syslist$]}#202020#c0c0c0
value#2#e000003#Number of systems in {V[$syslist$]} that had a collision with {V[$syslist$]}#202020#c0c0c0
regular#2#e000007#Set steps number to {V:1}#202020#c0c0c0
regular#2#e000008#Set level {V:1} as terminated#202020#c0c0c0
regular#2#e000009#Define the challenge as lost and display {V}#202020#c0c0c0
value#2#e00000a#Property {V[X position;Y position;Z position]:Y position} for system {V[$syslist$]}#202020#c0c0c0",
cn = @"value#2#e000000#启动的系统数 {V[$syslist$]}#202020#c0c0c0
regular#2#e000001#启动的系统 {V[$syslist$]}#202020#c0c0c0
regular#2#e000002#停止的系统 {V[$syslist$]}#202020#c0c0c0
regular#2#e000004#选择系统 {V[$syslist$]}#202020#c0c0c0
regular#2#e000005#隐藏系统 {V[$syslist$]}#202020#c0c0c0
regular#2#e000006#显示系统 {V[$syslist$]}#202020#c0c0c0
value#2#e000003#具有碰撞{V[$syslist$]}的 系统数{V[$syslist$]}#202020#c0c0c0
regular#2#e000007#设置步骤数 {V:1}#202020#c0c0c0
regular#2#e000008#设置最终等级 {V:1}#202020#c0c0c0
regular#2#e000009#定义挑战为消失或显示 {V}#202020#c0c0c0
value#2#e00000a#系统 {V[$syslist$]} 属性 {V[X 方向;Y 方向;Z 方向]:Y 方向}  #202020#c0c0c0",
sp = @"value#2#e000000#Número de sistemas iniciados en {V[$syslist$]}#202020#c0c0c0
regular#2#e000001#Iniciar sistemas en {V[$syslist$]}#202020#c0c0c0
regular#2#e000002#Detener sistemas en {V[$syslist$]}#202020#c0c0c0
regular#2#e000004#Seleccione sistemas en {V[$syslist$]}#202020#c0c0c0
regular#2#e000005#Ocultar sistemas en {V[$syslist$]}#202020#c0c0c0
regular#2#e000006#Mostrar sistemas en {V[$syslist$]}#202020#c0c0c0
value#2#e000003#Número de sistemas en {V[$syslist$]} que tuvieron una colisión con {V[$syslist$]}#202020#c0c0c0
regular#2#e000007#Establecer el número de pasos en {V: 1}#202020#c0c0c0
regular#2#e000008#Establecer el nivel {V: 1} como terminado#202020#c0c0c0
regular#2#e000009#Definir el desafío como perdido y muestre {V}#202020#c0c0c0
value#2#e00000a#Propiedad {V[posición X;posición Y;posición Z]:posición Y} para el sistema {V[$syslist$]}#202020#c0c0c0",
cr = @"value#2#e000000#Broj pokrenutih sustava u {V[$syslist$]}#202020#c0c0c0
regular#2#e000001#Pokretanje sustava u {V[$syslist$]}#202020#c0c0c0
regular#2#e000002#Zaustavljanje sustava u {V[$syslist$]}#202020#c0c0c0
regular#2#e000004#Odabir sustava u {V[$syslist$]}#202020#c0c0c0
regular#2#e000005#Sakrij sustav u {V[$syslist$]}#202020#c0c0c0
regular#2#e000006#Pokaži sustav u {V[$syslist$]}#202020#c0c0c0
value#2#e000003#Broj sustava u {V[$syslist$]} koji su došli u dodir sa {V[$syslist$]}#202020#c0c0c0
regular#2#e000007#Broj koraka postavite na {V:1}#202020#c0c0c0
regular#2#e000008#Postavi zadatak {V:1} kao završen#202020#c0c0c0
regular#2#e000009#Označi vježbu kao izgubljenu i prikaži {V}#202020#c0c0c0
value#2#e00000a#Svojstvo {V[X položaj;Y položaj;Z položaj]:Y položaj} za sustav {V[$syslist$]}#202020#c0c0c0",
cl = @"value#2#e000000#Nombre de sistemes iniciats en {V[$syslist$]}#202020#c0c0c0
regular#2#e000001#Iniciar sistemes en {V[$syslist$]}#202020#c0c0c0
regular#2#e000002#Aturar sistemes en {V[$syslist$]}#202020#c0c0c0
regular#2#e000004#Seleccioneu sistemes en {V[$syslist$]}#202020#c0c0c0
regular#2#e000005#Amaga sistemes en {V[$syslist$]}#202020#c0c0c0
regular#2#e000006#Mostra sistemes en {V[$syslist$]}#202020#c0c0c0
value#2#e000003#Nombre de sistemes en {V[$syslist$]} que van tenir una col·lisió amb {V[$syslist$]}#202020#c0c0c0
regular#2#e000007#Establir el número de passos en {V: 1}#202020#c0c0c0
regular#2#e000008#Establir el nivell {V: 1} com acabat#202020#c0c0c0
regular#2#e000009#Definir el desafiament com perdut i mostri {V}#202020#c0c0c0
value#2#e00000a#Propietat {V[posició X;posició I;posició Z]:posició I} per al sistema {V[$syslist$]}#202020#c0c0c0",
        },
        new langitem() {
 
           _i = 10012, fr = "minibot#2#ff6699", en = "minibot#2#ff6699", cn = "minibot#2#ff6699", sp = "minibot#2#ff6699", cr = "minibot#2#ff6699", cl = "Minibot#2#ff6699",
        },
        new langitem() {
 
           _i = 10013,
fr = @"regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff
regular#2#e000009#Couleur R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff
bvalue#2#e000000#Détecteur proximité#706025#e6bf4c",
en = @"regular#2#e000008#Right mot. {V:100}% and Left. mot. {V:100}%#f06080#f0bfff
regular#2#e000009#Color R{V:100}% G{V:0}% B{V:0}%#f06080#f0bfff
bvalue#2#e000000#Proximity sensor#706025#e6bf4c",
cn = @"regular#2#e000008#右侧电机. {V:100}% & 左侧电机. {V:100}%#f06080#f0bfff
regular#2#e000009#颜色 红{V:100}% 绿{V:0}% 蓝{V:0}%#f06080#f0bfff
bvalue#2#e000000#接近传感器#706025#e6bf4c",
sp = @"regular#2#e000008#Motor derecha{V: 100}% y motor izquierda {V: 100}%#f06080#f0bfff
regular#2#e000009#Color R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff
bvalue#2#e000000#Sensor de proximidad#706025#e6bf4c",
cr = @"regular#2#e000008#Desni motor {V:100}% i lijevi motor {V:100}%#f06080#f0bfff
regular#2#e000009#Boja C{V:100}% Z{V:0}% P{V:0}%#f06080#f0bfff
bvalue#2#e000000#Senzor bliske udaljenosti#706025#e6bf4c",
cl = @"regular#2#e000008#Motor dreta {V: 100}% i motor esquerra {V: 100}%#f06080#f0bfff
regular#2#e000009#Color R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff
bvalue#2#e000000#Sensor de proximitat#706025#e6bf4c",
        },
        new langitem()
        {
 
           _i = 10014,
fr = "Dash#2#ff6699",
en = "Dash#2#ff6699",
cn = "Dash#2#ff6699",
sp = "Dash#2#ff6699",
cr = "Dash#2#ff6699",
cl = "Dash#2#ff6699",

        },
        new langitem()
        {
 
           _i = 10015,
fr = @"regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff
regular#2#e000007#Tourner la tête à {V:0} degrés#f06080#f0bfff
regular#2#e000006#Afficher oeil {V:7}#f06080#f0bfff
value#2#e000000#Distance capteur en cm#706025#e6bf4c",
en = @"regular#2#e000008#Right mot. {V:100}% and Left. mot. {V:100}%#f06080#f0bfff
regular#2#e000007#Turn head {V:0} degrees#f06080#f0bfff
regular#2#e000006#Show eye {V:7}#f06080#f0bfff
value#2#e000000#Sensor distance in cm#706025#e6bf4c",
cn = @"regular#2#e000008#右侧电机. {V:100}% & 左侧电机. {V:100}%#f06080#f0bfff
regular#2#e000007#转向 {V:0} 度#f06080#f0bfff
regular#2#e000006#显示 {V:7}#f06080#f0bfff
value#2#e000000#距离传感器（检测单位为厘米）#706025#e6bf4c",
sp = @"regular#2#e000008#motor derecha {V: 100}% y motor izquierda {V: 100}%#f06080#f0bfff
regular#2#e000007#Gire la cabeza {V: 0} grados#f06080#f0bfff
regular#2#e000006#Mostrar ojo {V: 7}#f06080#f0bfff
value#2#e000000#Distancia del sensor en cm#706025#e6bf4c",
cr = @"regular#2#e000008#Desni motor {V:100}% i lijevi motor {V:100}%#f06080#f0bfff
regular#2#e000007#Okreni glavu {V:0} stupnjeva#f06080#f0bfff
regular#2#e000006#Pokaži oko {V:7}#f06080#f0bfff
value#2#e000000#Senzor udaljenosti u cm#706025#e6bf4c",
cl = @"regular#2#e000008#motor dreta {V: 100}% i motor esquerra {V: 100}%#f06080#f0bfff
regular#2#e000007#Gireu el cap {V: 0} graus#f06080#f0bfff
regular#2#e000006#Mostrar ull {V: 7}#f06080#f0bfff
value#2#e000000#Distància de el sensor en cm#706025#e6bf4c",
        },
    };//put new language lines above


    /// <summary>
    /// Translates one fr string by a linear search for the row whose fr equals s, then picks the
    /// column named by newlang. With newlang "cl", "Annuler" matches the row whose cl is
    /// "Cancel·la", and that is returned. With newlang "sp", "Composante rouge" matches a row that
    /// has no sp, so its en text "Red component" is returned. Every call scans from the first row,
    /// so the cost grows with the table for each string translated.
    /// </summary>
    public static string gettranslation(string s)
    {
        // Starts as the input, so every path that assigns no translation returns s unchanged:
        // newlang fr, an unrecognised code, or a string that is not in the table.
        string z = s;
        // fr is the key column, so no lookup is needed. For the same reason, no missing-string
        // error is logged when newlang is fr, even for strings absent from the table.
        if (newlang != "fr")
        {
            // Declared outside the loop because its final value is read afterwards. It equals
            // langitems.Length only when the loop ran to the end without finding a match.
            int i;
            // Scans from the first row, so when two rows share a fr text the earlier one always
            // wins and the later one is never reached.
            for (i = 0; i < langitems.Length; i++)
            {
                // Plain string equality, so the whole argument must match. A fr text with a
                // trailing colon or an extra space is a different key.
                if (langitems[i].fr == s)
                {
                    // Chooses the column by the target code. Codes outside these five cases match
                    // no case, so z keeps the input even though the row was found.
                    switch (newlang)
                    {
                        // Returned as stored, with no fallback, because en is itself the fallback
                        // used by the other columns.
                        case "en": z = langitems[i].en;
                            break;
                        // A null or empty cn gives the same row's en. For example, the row whose
                        // fr is "Pseudonyme" has an empty cn and yields "Alias".
                        case "cn": z = langitems[i].cn; if (string.IsNullOrEmpty(z)) z = langitems[i].en;
                            break;
                        // Example: "Composante verte" sets no sp, so the null column gives way to
                        // "Green component".
                        case "sp": z = langitems[i].sp; if (string.IsNullOrEmpty(z)) z = langitems[i].en;
                            break;
                        // Example: "Composante verte" has cl set to an empty string, which also
                        // yields "Green component".
                        case "cl": z = langitems[i].cl; if (string.IsNullOrEmpty(z)) z = langitems[i].en;
                            break;
                        // Example: "Défini l'angle en degrés" has an empty cr, so it yields "Set
                        // angle (degrees)".
                        case "cr": z = langitems[i].cr; if (string.IsNullOrEmpty(z)) z = langitems[i].en;
                            break;
                    }
                    // Leaves the row loop at the first match. Without it, i would always reach
                    // langitems.Length, and the missing-string error below would fire even for
                    // strings that were found.
                    break;
                }
            }
            // True only when no row matched, since a match exits through the break with i still at
            // that row's index.
            if (i == langitems.Length)
            {
                // Reported as an error in Unity's console, but the method still returns s
                // unchanged, so the caller gets the untranslated input rather than null or an
                // exception. If s is null, concatenation treats it as empty, so the message begins
                // with the space.
                Debug.LogError(s + " can't be found in translations");
            }
        }
        // Either the chosen column, its en fallback, or s itself.
        return z;
    }

    public UnityEngine.UI.RawImage helpbutton;
    public UnityEngine.UI.InputField passwordIF;

    // Use this for initialization
    public void Start()
    {
        if (passwordIF)
        {
        }

        // FindObjectsOfTypeAll returns every loaded object of the type, including inactive ones
        // and loaded assets, not just active scene objects. So the pass below can change texts
        // that are not currently shown. The result replaces whatever allTexts held and is only a
        // snapshot: UI Texts created after this call are not translated by this Start.
        allTexts = Resources.FindObjectsOfTypeAll<Text>();
        // Loop counter shared by the duplicate check and by both text passes, each of which sets
        // it back to 0.
        int j;
        //log duplicated items
        for (j = 0; j < langitems.Length; j++)
        {
            // Compares each row only with the rows after it, so each pair is checked once. With n
            // rows this makes n(n-1)/2 comparisons on every Start, a cost that grows with the
            // square of the table size.
            for (int i = j+1; i < langitems.Length; i++)
            {
                // Flags row j when a later row has the same fr or the same _i. It also flags row j
                // whenever its own _i is 0, once for each later row. Only fr and _i are compared,
                // so rows that repeat an en or cl text, such as the two whose en is "Reset the
                // simulation", are not reported.
                if ((langitems[j].fr == langitems[i].fr) || (langitems[j]._i == langitems[i]._i) || (langitems[j]._i==0))
                {
                    // An ordinary log message, not an error, holding only row j's fr text. It does
                    // not say which rule tripped or which later row matched, and the table is not
                    // changed.
                    Debug.Log(langitems[j].fr);
                }
            }
        }
        // First pass, over UI Text components. Each text is compared with the rows in order until
        // one matches; a text that matches nothing is compared with the whole table. With T texts
        // and R rows, that is up to T × R comparisons.
        for (j = 0; j < allTexts.Length; j++)
        {
            // Rows are tried in table order, so the earliest row whose oldlang column equals the
            // text decides the replacement.
            for (int s = 0; s < langitems.Length; s++)
            {
                // When the two codes are equal, nothing is compared or changed, so with both at
                // their initial fr the passes change no text. The test sits inside the row loop,
                // so every text-row pair is still visited.
                if (oldlang != newlang)
                {
                    // s1 gets the text's current string, s3 the row's string in the old language,
                    // and s2 the row's string in the new language.
                    string s1 = "";
                    string s2 = "";
                    string s3 = "";
                    // All six of these lines read the same property, so for any of the six
                    // recognised codes s1 becomes the text's current string.
                    if (oldlang == "fr") s1 = allTexts[j].text;
                    if (oldlang == "en") s1 = allTexts[j].text;
                    if (oldlang == "cn") s1 = allTexts[j].text;
                    if (oldlang == "sp") s1 = allTexts[j].text;
                    if (oldlang == "cl") s1 = allTexts[j].text;
                    if (oldlang == "cr") s1 = allTexts[j].text;
                    // Picks the row's column in the language the texts are assumed to show now. No
                    // en fallback is applied to s3, so a text matches a row only through the
                    // string actually stored in that column.
                    if (oldlang == "fr") s3 = langitems[s].fr;
                    if (oldlang == "en") s3 = langitems[s].en;
                    if (oldlang == "cn") s3 = langitems[s].cn;
                    if (oldlang == "sp") s3 = langitems[s].sp;
                    if (oldlang == "cl") s3 = langitems[s].cl;
                    if (oldlang == "cr") s3 = langitems[s].cr;
                    // Picks the replacement column. Unlike gettranslation, fr is accepted as a
                    // target here, so texts can be switched back to the fr column.
                    if (newlang == "fr") s2 = langitems[s].fr;
                    if (newlang == "en") s2 = langitems[s].en;
                    if (newlang == "cn") s2 = langitems[s].cn;
                    if (newlang == "sp") s2 = langitems[s].sp;
                    if (newlang == "cl") s2 = langitems[s].cl;
                    if (newlang == "cr") s2 = langitems[s].cr;
                    // Applies to every target, including fr: a null or empty replacement becomes
                    // the row's en text. Example: with oldlang fr and newlang cr, a text reading
                    // "Défini l'angle en degrés" matches that row, whose cr is empty, and becomes
                    // "Set angle (degrees)".
                    if (string.IsNullOrEmpty(s2)) s2 = langitems[s].en;
                    // Whole-string ordinal comparison, so a text with extra spaces, a line break
                    // or markup around the words does not match. Example: with oldlang fr and
                    // newlang en, a text "Annuler" equals the fr of the Cancel row and becomes
                    // "Cancel".
                    if (s1 == s3)
                    {
                        // Overwrites the component's string; the previous string is not kept.
                        // Switching back therefore depends on which row first matches the new
                        // string. For example, fr "Réintialise la simulation" becomes en "Reset
                        // the simulation", and a later pass from en to fr matches the earlier row
                        // and gives "Réinitialise la simulation".
                        allTexts[j].text = s2;
                        // Stops scanning rows once this text has changed. A text is replaced at
                        // most once per pass, so a new string that equals a later row's old column
                        // is not translated a second time.
                        break;
                    }
                }
            }
        }
        // The same kind of snapshot for TextMeshPro, stored in allTexts2. TMP_Text is the base
        // type of both the UI and the 3D TextMeshPro components, so both kinds are included.
        allTexts2 = Resources.FindObjectsOfTypeAll<TMPro.TMP_Text>();

        // Second pass, with the same matching rules as the UI Text pass but over allTexts2. A text
        // held in any other component type is visited by neither pass.
        for (j = 0; j < allTexts2.Length; j++)
        {
            for (int s = 0; s < langitems.Length; s++)
            {
                if (oldlang != newlang)
                {
                    string s1 = "";
                    string s2 = "";
                    string s3 = "";
                    if (oldlang == "fr") s1 = allTexts2[j].text;
                    if (oldlang == "en") s1 = allTexts2[j].text;
                    if (oldlang == "cn") s1 = allTexts2[j].text;
                    if (oldlang == "sp") s1 = allTexts2[j].text;
                    if (oldlang == "cl") s1 = allTexts2[j].text;
                    if (oldlang == "cr") s1 = allTexts2[j].text;
                    if (oldlang == "fr") s3 = langitems[s].fr;
                    if (oldlang == "en") s3 = langitems[s].en;
                    if (oldlang == "cn") s3 = langitems[s].cn;
                    if (oldlang == "sp") s3 = langitems[s].sp;
                    if (oldlang == "cl") s3 = langitems[s].cl;
                    if (oldlang == "cr") s3 = langitems[s].cr;
                    if (newlang == "fr") s2 = langitems[s].fr;
                    if (newlang == "en") s2 = langitems[s].en;
                    if (newlang == "cn") s2 = langitems[s].cn;
                    if (newlang == "sp") s2 = langitems[s].sp;
                    if (newlang == "cl") s2 = langitems[s].cl;
                    if (newlang == "cr") s2 = langitems[s].cr;
                    if (string.IsNullOrEmpty(s2)) s2 = langitems[s].en;
                    if (s1 == s3)
                    {
                        allTexts2[j].text = s2;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filled by Start with every loaded UI Text. It is public and so visible in the Inspector, but
    /// each Start overwrites it, and it is not refreshed when new texts appear.
    /// </summary>
    public UnityEngine.UI.Text[] allTexts;
    /// <summary>
    /// The TextMeshPro counterpart of allTexts, likewise replaced on each Start.
    /// </summary>
    public TMPro.TMP_Text[] allTexts2;
    public UnityEngine.UI.Text[] allInputField;
    public Texture m_Texturefr;
    public Texture m_Textureen;

    /// <summary>
    /// Smoothed seconds per frame for the on-screen counter. It starts at 0 and approaches the real
    /// frame time over the first frames; Update is the only place that changes it.
    /// </summary>
    float deltaTime = 0.0f;

    /// <summary>
    /// Called by Unity once per frame while the component is enabled. It only advances the smoothed
    /// frame time that OnGUI reads.
    /// </summary>
    void Update()
    {
        // Exponential moving average: each frame moves deltaTime 10% of the way toward the latest
        // unscaled frame time, so pausing or changing Time.timeScale does not affect it. At a
        // steady 0.016 s it goes from 0 to 0.0016 after one frame and 0.00304 after two; the gap
        // shrinks by a factor of 0.9 per frame, so after 22 frames it is within about 10% of
        // 0.016. A single 0.1 s frame raises a settled 0.016 by only 0.0084, to 0.0244.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    /// <summary>
    /// Immediate-mode GUI callback. Unity may call it several times per frame, once per GUI event
    /// such as layout and repaint, so the style and label string are rebuilt on each call. It reads
    /// only deltaTime and the screen size and does not go through the translation table.
    /// </summary>
    void OnGUI()
    {
        // Screen size in pixels, read on every call so the label follows window resizes.
        int w = Screen.width, h = Screen.height;

        // A new style with no background set, so only the text itself is drawn.
        GUIStyle style = new GUIStyle();

        // Full-width strip whose height is 2% of the screen height, by integer division: for h =
        // 1080 it is 2160 / 100 = 21 pixels, and for h = 720 it is 14.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        // Places the text at the strip's top-left corner.
        style.alignment = TextAnchor.UpperLeft;
        // Font size is 1% of the screen height, by integer division: 1080 gives 2160 / 200 = 10,
        // and 720 gives 7. A window under 100 pixels high gives 0, which GUIStyle treats as the
        // font's own default size.
        style.fontSize = h * 2 / 200;
        // Opaque yellow: full red and green, no blue, alpha 1.
        style.normal.textColor = new Color(1.0f, 1.0f, 0.0f, 1.0f);
        // Smoothed frame time in milliseconds; for example, 0.0167 s becomes 16.7.
        float msec = deltaTime * 1000.0f;
        // Frame rate as the reciprocal of the smoothed time; for example, 1 / 0.0167 ≈ 59.9. While
        // deltaTime is still 0, float division gives positive infinity instead of throwing.
        float fps = 1.0f / deltaTime;
        // Milliseconds keep one decimal and the frame rate is rounded to a whole number, so 0.0167
        // s shows as "16.7 ms (60 fps)". string.Format uses the current culture, so the decimal
        // separator may be a comma.
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        // Draws the label in screen coordinates from the top-left corner, over whatever else is on
        // screen.
        GUI.Label(rect, text, style);
    }
}
