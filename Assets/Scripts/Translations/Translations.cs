/*
 * Holds in-memory tables of interface text in six languages, looked up first by a string ID and
 * then by a language code or column index. Row keeps one ID and its trimmed text for each
 * language. Settings and UpdaterManagerTexts each fill a fixed table in their private constructor
 * through AddRow, which appends the ID to rowIDs and the Row to Rows in the same call, so position
 * i in one list matches position i in the other. GetRow finds an ID's position in rowIDs and
 * returns the Row at that position, or logs an error and returns null. Each table is a single
 * lazily built instance reached through its static Instance property.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Translations
{
    // Struct of the row
    public class Row
    {
        /// <summary>
        /// Each argument is trimmed before it is stored, so " Settings " is kept as "Settings"; a
        /// null argument throws on Trim, so every column must be given a string. Line breaks inside
        /// a text, such as the "\n" in some updater messages, are not at the ends and so survive
        /// the trim.
        /// </summary>
        public Row ( string _ID, string _en, string _fr, string _es, string _it, string _pl, string _pt)
        {
            this._ID = _ID.Trim();
            this._en = _en.Trim();
            this._fr = _fr.Trim();
            this._es = _es.Trim();
            this._it = _it.Trim();
            this._pl = _pl.Trim();
            this._pt = _pt.Trim();
        }

        /// <summary>
        /// These fields are public and writable, so code that assigns them later skips the trimming
        /// done in the constructor.
        /// </summary>
        public string _ID;
        public string _en;
        public string _fr;
        public string _es;
        public string _it;
        public string _pl;
        public string _pt;

        // Get the identifier
        public string GetID()
        {
            return _ID;
        }

        // Access items
        public string GetStringData(string colID)
        {
            // The comparisons are exact and case-sensitive: "EN" or "en-US" match no branch. The
            // result is either the stored text or a placeholder message.
            if (colID == "en")
            {
                return _en;
            }
            if (colID == "fr")
            {
                return _fr;
            }
            if (colID == "es")
            {
                return _es;
            }
            if (colID == "it")
            {
                return _it;
            }
            if (colID == "pl")
            {
                return _pl;
            }
            if (colID == "pt")
            {
                return _pt;
            }
            // An empty code gets its own error and the "NO LANGUAGE" text. A null code is not
            // equal to "", so it falls through to the "UNKNOWN LANGUAGE" branch below.
            if (colID == "")
            {
                Debug.LogError("The language variable is empty.");
                return "NO LANGUAGE";
            }

            // Callers get a readable placeholder rather than null, so text for an unknown language
            // appears on screen instead of causing an exception.
            Debug.LogError("The language variable doesn't match any accepted language");
            return "UNKNOWN LANGUAGE";
        }

        /// <summary>
        /// The index order matches the constructor's parameter order: 0 en, 1 fr, 2 es, 3 it, 4 pl,
        /// 5 pt. For example, row[3] returns the Italian text.
        /// </summary>
        public string GetStringDataByIndex(int index)
        {
            switch (index)
            {
                case 0:
                    return _en;
                case 1:
                    return _fr;
                case 2:
                    return _es;
                case 3:
                    return _it;
                case 4:
                    return _pl;
                case 5:
                    return _pt;
            }

            // With Length fixed at 6, the message reads "[0-5]". An index of 6 or -1 reaches this
            // line and returns the placeholder text.
            Debug.LogError("The language index is out of range. [0-" + (Length-1) + "]");
            return "UNKNOWN LANGUAGE";
        }

        /// <summary>
        /// Puts every column on one line in the form {code : text}, which makes a whole row
        /// readable in a single Debug.Log call.
        /// </summary>
        public override string ToString()
        {
            return "{ID : " + _ID + "} " +
                "{en : " + _en + "} " +
                "{fr : " + _fr + "} " +
                "{es : " + _es + "} " +
                "{it : " + _it + "} " +
                "{pl : " + _pl + "} " +
                "{pt : " + _pt + "} ";
        }

        /// <summary>
        /// Read-only indexer that passes straight to GetStringDataByIndex, so row[i] and
        /// GetStringDataByIndex(i) behave the same, including the error on out-of-range values.
        /// </summary>
        public string this[int i]
        {
            get
            {
                return GetStringDataByIndex(i);
            }
        }

        /// <summary>
        /// The number of language columns. It has to stay in step with the cases in
        /// GetStringDataByIndex and with the error text built from it.
        /// </summary>
        public int Length
        {
            get
            {
                return 6;
            }
        }
    }

    // Database infrastrucure
    public interface DB
    {
        /// <summary>
        /// The ID list that a table searches. Its order has to match the table's row storage.
        /// </summary>
        List<string> rowIDs
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the row whose ID equals the argument. The implementations below return null for
        /// an unknown ID.
        /// </summary>
        Row GetRow(string in_RowString);
    }

    public sealed class Settings : DB
    {
        /// <summary>
        /// Wraps _rowIDs. Giving it a new list through the setter leaves Rows untouched, so the two
        /// lists stay aligned only if the new list has the same IDs in the same order.
        /// </summary>
        public List<string> rowIDs
        {
            get
            {
                return _rowIDs;
            }
            set
            {
                _rowIDs = value;
            }
        }

        /// <summary>
        /// Filled in parallel with _rowIDs by AddRow. Field initializers run before the constructor
        /// body, so both lists exist when the constructor's AddRow calls run.
        /// </summary>
        public List<Row> Rows = new List<Row>();
        public List<string> _rowIDs = new List<string>();

        /// <summary>
        /// The first read of Instance starts NestedDB's type initialization, which runs the private
        /// constructor once. The runtime guarantees that a type initializer runs only once, even
        /// across threads. Later reads return the same object.
        /// </summary>
        public static Settings Instance
        {
            get
            {
                return NestedDB.instance;
            }
        }

        /// <summary>
        /// Private, so the table can only be created through NestedDB. The order of the AddRow
        /// calls fixes each row's position: "settings" is at 0 and "discord_help" at 23, giving 24
        /// rows. If an ID were added twice, both entries would be stored, but lookup would always
        /// find the first.
        /// </summary>
        Settings()
        {
            // ID Reference: en | fr | es | it | pl | pt

            AddRow ("settings",    "Settings",     "Paramètres",                                   "Opciones",                                 "Impostazioni",                                     "Ustawienia",                                       "Opções");
            // IDs with the discordRPC prefix form a group, one ID for each item listed under the
            // "Data shared on Discord" heading row.
            AddRow ("discordRPC",  "Data shared on Discord",     "Données partagées sur Discord",   "Datos compartidos en Discord",             "Dati condivisi su Discord",                        "Dane udostępniane na Discordzie",                  "Dados compartilhados no Discord"); 
            AddRow ("discord_running",  "Discord: running",                                     "Discord: en cours d'execution",        "Discord: ejecutándose",                    "Discord: in esecuzione",                           "Discord: uruchomiony",                             "Discord: em execução");
            AddRow ("discord_notRunning",  "Discord: not running",                             "Discord: n'est pas en cours d'execution", "Discord: no se está ejecutando",      "Discord: non è in esecuzione",                     "Discord: wyłączony",                               "Discord: Não está em execução");
            AddRow ("discordRPC_enabled",  "Share Rich Presence data",              "Partager données de Rich Presence",   "Compartir datos de Rich Presence",         "Condividi i dati Presenza Ricca",                  "Udostępniaj dane Rich Presence",                   "Compartilhar dados de Rich Presence");
            AddRow ("discordRPC_down",    "Game being downloaded",                        "Jeu en cours de téléchargement",   "Juego que se descarga",                    "Gioco in fase di download",                        "Gra w trakcie pobierania",                         "Jogo a ser descarregado");
            AddRow ("discordRPC_downInfo", "Additional download details",         "Détails du téléchargement",                "Detalles de la descarga",                  "Info addizionali del download",                    "Szczegóły pobierania",                             "Detalhes adicionais de download");
            AddRow ("discordRPC_upd",    "Launcher being updated",                            "Launcher en cours de mise à jour",           "Actualizaciones del Launcher",             "Launcher in fase di aggiornamento",                "Launcher w trakcie aktualizacji",                  "Launcher a ser atualizado");
            AddRow ("discordRPC_updInfo", "Update details",                             "Détails de la mise à jour",          "Detalles de las actualizaciones",          "Dettagli dell'aggiornamento",                      "Szczegóły aktualizacji",                           "Detalhes da atualização");
            AddRow ("discordRPC_playing",  "Game being played",                         "Jeu en cours d'execution",           "Juego que se ejecuta",                     "Gioco in esecuzione",                              "W trakcie gry",                                    "Jogo a ser jogado");
            AddRow ("discordRPC_playTime", "Game playing time",                         "Temps de la session de jeu",    "Tiempo de juego",                          "Tempo della sessione di gioco",                    "Czas trwania aktualnej sesji gry",                 "Tempo de jogo");

            AddRow ("languageSelection",    "LANGUAGE SELECTION",   "SELECTION DE LA LANGUE",   "SELECCIÓN DE IDIOMA",      "SELEZIONA LA LINGUA",      "WYBÓR JĘZYKA",         "SELEÇÃO DE IDIOMA");
            
            // The product name stays untranslated in every column, while the sentence around it is
            // translated.
            AddRow ("closeAfterPlay",    "Close Rentavex on game start",      "Fermer le Rentavex au lançement du jeu.",    "Cerrar Rentavex mientras juego",               "Chiudi il Rentavex all'avvio del gioco",               "Zamknij Rentavex'a po włączeniu gry",              "Fechar o Rentavex ao abrir jogo");

            AddRow ("autoRefresh",    "Auto-Refresh",   "Rafraîchissement auto.",       "Refrescar autom.",     "Ricarica autom.",        "Auto-Odświeżanie",       "Atualizar Automaticamente");
            AddRow ("autoRefresh_Never",    "Never",    "Jamais",       "Nunca",     "Mai",        "Nigdy",       "Nunca");
            AddRow ("autoRefresh_singular",    "Every minute",    "Chaque minute",       "Cada minuto",     "Ogni minuto",        "Co minutę",       "Cada minuto");
            // The {min} token is written the same way in every column, so one string replacement
            // on whichever column was chosen works for every language.
            AddRow ("autoRefresh_Time",    "Every {min} minutes",    "Chaque {min} minutes",       "Cada {min} minutos",     "Ogni {min} minuti",        "Co {min} minut",       "A cada {min} minutos");
            
            AddRow ("quality",    "Quality",   "Qualité",       "Calidad",     "Qualità",        "Jakość",       "Qualidade");
            // These IDs end in a number, so a key can be built from a level. For example,
            // "quality_" + 2 gives "quality_2", whose English text is "High".
            AddRow ("quality_0",    "Low",    "Basse",       "Baja",     "Bassa",        "Niska",       "Baixo");
            AddRow ("quality_1",    "Medium",    "Normale",       "Media",     "Media",        "Średnia",       "Médio");
            AddRow ("quality_2",    "High",    "Elevée",       "Alta",     "Alta",        "Wysoka",       "Alto");

            AddRow ("about",    "About the Rentavex Launcher",   "A propos du Rentavex Launcher",       "Acerca del Rentavex Launcher",     "Riguardo il Rentavex Launcher",        "O Rentavex Launcher",       "Sobre o Rentavex Launcher");

            // Text for links to community servers. Some columns repeat the English wording with
            // only the last words translated.
            AddRow ("discord_off",    "Evdevo's Code Lyoko Fangames - Official server",   "Fangames Code Lyoko d'Evdevo - Serveur officiel",       "Evdevo's Code Lyoko FanGames - Servidor Oficial",     "Evdevo's Code Lyoko Fangames - Server ufficiale",        "Evdevo's Code Lyoko Fangames - Oficjalny serwer",       "Evdevo's Code Lyoko FanGames - Servidor Oficial");
            AddRow ("discord_help",    "IFSCL: Help - Fan server",   "IFSCL: Help - Serveur de fans",       "IFSCL: Help - Servidor fan",     "IFSCL: Help - Fan server",        "IFSCL: Help - Serwer fanowski",       "IFSCL: Help - Servidor de Fãs");
        }

        // This function searches the indicated row and returns it
        public Row GetRow(string in_RowString)
        {
            // Starts as null so the not-found path below returns null.
            Row targetRow = null;

            // Contains and then IndexOf make two linear, case-sensitive scans of the ID list. For
            // example, "quality_1" is found at position 19, and Rows[19] is returned. A null
            // argument is not in the list and so goes to the error branch.
            if (rowIDs.Contains(in_RowString))
            {
                targetRow = Rows[rowIDs.IndexOf(in_RowString)];

                return targetRow;
            }
            else
            {
                // The caller still gets null. Calling GetStringData on that result throws, so the
                // error message here is the clue to which ID was wrong.
                Debug.LogError("\"" + in_RowString + "\" is not a member of the \"Settings\" IDs enumeration.");
            }

            return targetRow;
        }

        /// <summary>
        /// Appends the ID and the Row in one call so both lists grow together and keep the same
        /// indexes. The raw ID goes into rowIDs while Row trims its own copy, so the two agree only
        /// as long as an ID has no spaces at its ends.
        /// </summary>
        void AddRow(string ID, string en, string fr, string es, string it, string pl, string pt)
        {
            rowIDs.Add(ID);
            Rows.Add( new Row(ID, en, fr, es, it, pl, pt) );
        }

        // Utility class which can be found below
        private class NestedDB
        {
            // Explicit static constructor to tell C# compiler not to mark type as beforefieldinit
            static NestedDB()
            {
            }

            /// <summary>
            /// Static readonly field created during NestedDB's type initialization, which happens
            /// when Instance is first read. The empty static constructor above makes that
            /// initialization wait until first use rather than letting the runtime run it earlier.
            /// </summary>
            internal static readonly Settings instance = new Settings();
        }
    }

    /// <summary>
    /// Same table design as Settings, with the same lookup and singleton pattern, holding status
    /// messages, button labels and error texts for downloading and installing games.
    /// </summary>
    public sealed class UpdaterManagerTexts : DB
    {
    /// <summary>
    /// Wraps _rowIDs. Replacing the list does not change Rows, so the new list must keep the same
    /// order for GetRow to return the right row.
    /// </summary>
    public List<string> rowIDs
    {
        get
        {
            return _rowIDs;
        }
        set
        {
            _rowIDs = value;
        }
    }

    /// <summary>
    /// Stays in step with _rowIDs: the row for _rowIDs[i] is Rows[i].
    /// </summary>
    public List<Row> Rows = new List<Row>();
    public List<string> _rowIDs = new List<string>();

    /// <summary>
    /// Reading this property creates the table on first use through NestedDB, and later reads
    /// return the same instance.
    /// </summary>
    public static UpdaterManagerTexts Instance
    {
        get
        {
            return NestedDB.instance;
        }
    }

    /// <summary>
    /// Private constructor. Its AddRow order fixes the row positions, running from "noConnexion" at
    /// 0 to "instErrCantRename" at 27, which gives 28 rows.
    /// </summary>
    UpdaterManagerTexts()
    {
        // ID Reference: en | fr | es | it | pl | pt

        AddRow ("noConnexion",  "Impossible to establish a connection to the Internet",              "Impossible d'établir une connexion à internet",                    "Imposible establecer conexión con Internet",                               "Impossibile stabilire alcuna connessione a Internet",                              "Nie można nawiązać połączenia z internetem",                                               "Impossível estabelecer conexão com a Internet");
        AddRow ("connecting",   "Retrieving data",                                                   "Obtention des données",                                            "Obteniendo datos",                                                         "Recupero dati",                                                                    "Pobieranie danych",                                                                        "Obtendo dados");
        AddRow ("unavailableAll","This game is not available at the moment",                         "Ce jeu n'est pas disponible pour le moment",                       "Este juego no está disponible en estos momentos",                          "Questo gioco non è al momento disponibile",                                        "Ta gra nie jest w tym momencie dostępna",                                                  "Este jogo não está disponível de momento.");
        AddRow ("unavailable",  "This game is not available for your computer at the moment",        "Ce jeu n'est pas disponible pour votre ordinateur pour le moment", "Este juego no está disponible para tu ordenador en estos momentos",      "Questo gioco non è al momento disponibile per il tuo computer",                    "Ta gra nie jest w tym momencie dostępna dla twojego komputera",                            "Este jogo não está disponível para o teu computador de momento.");
        AddRow ("unavPerms",    "This game is not available through this channel because you don't have enough permissions to download this version of the game",        "Jeu indisponible sur ce canal. Vous nous ne possédez pas les permissions requises pour télécharger cette version du jeu.",              "Este juego no está disponible en este canal porque no tienes suficientes permisos para descargar esta versión del juego",              "Il gioco non è disponibile attraverso questo canale poiché non possiedi abbastanza permessi per scaricare questa versione del gioco",              "Ta gra nie jest dostępna w tym kanale, ponieważ nie posiadasz wystarczających uprawnień, aby pobrać tę wersję gry",             "Este jogo não está disponível neste canal porque não possuis as permissões necessárias para descarregar esta versão do jogo.");

        // The embedded "\n" splits each message into two lines, a statement and a question. Trim
        // leaves it in place because it is inside the text.
        AddRow ("uninstalled",  "This game isn't installed in your computer\nDo you wish to install it?",    "Ce jeu n'est pas installé sur votre ordinateur\nSouhaitez vous l'installer ?",  "Este juego no está instalado en tu ordenador\n¿Quieres instalarlo ahora?",    "Questo gioco non è installato nel tuo computer\nDesideri installarlo?",        "Ta gra nie jest zainstalowana na twoim komputerze\nCzy chcesz ją zainstalować?",        "Este jogo não está instalado no teu computador.\nQueres instalá-lo?");
        // Each column ends with a label followed by a colon and no version number, so the version
        // text is added after the stored string.
        AddRow ("updated",      "Your game is updated to the latest version\nInstalled version:",          "Votre jeu est à jour.\nVersion installée :",                               "Tu juego está actualizado a la última versión\nVersión actual:",          "Il tuo gioco è aggiornato all'ultima versione\nVersione installata:",             "Twoja gra jest zaktualizowana do najnowszej wersji\nBieżąca wersja:",               "O teu jogo está atualizado na última versão\nVersão atual:");

        AddRow ("obsolete",     "You're not running the latest version",                                    "Vous n'utilisez pas la dernière version",                                  "No estás usando la última versión",                                      "Non stai eseguendo l'ultima versione",                                         "Nie masz najnowszej wersji",                                                               "Não estás a utilizar a última versão");
        // Two tokens, {cur} and {lat}, appear in every column, so both have to be replaced to fill
        // in the current and latest versions.
        AddRow ("obsoleteCurLat","Current: {cur} → Latest: {lat}",                                      "Actuelle : {cur} → Dernière : {lat}",                                     "Actual: {cur} → Última: {lat}",                                 "Attuale: {cur} → Più recente: {lat}",                                     "Bieżąca: {cur} → Najnowsza: {lat}",                                                       "Atual: {cur} → Última: {lat}");
        AddRow ("obsoletePatchAv",   "patch available",                                                 "patch disponible",                                        "parche disponible",                                      "patch disponibile",                                        "dostępna łatka",                                          "patch disponível");
        AddRow ("obsoletePatch",     "patch",                                                           "patch",                                                   "parche",                                      "patch",                                                       "łatka",                                                   "patch");

        AddRow ("downloading",  "Downloading version",      "Téléchargement version",       "Descargando versión",      "Download versione",        "Pobieranie wersji",    "Descarregando versão");
        // {lat} appears in every column. The Spanish text has it without parentheses, so after
        // replacement the layout differs a little from the other languages.
        AddRow ("installing",   "Installation in progress ({lat}). This may take several minutes.",         "Installation en cours ({lat}). Cela peut prendre quelques minutes.",                                "Instalación en curso {lat}. Esto puede tardar varios minutos.",          "Installazione in corso ({lat}). Ciò potrebbe durare alcuni minuti.",         "Instalacja w toku ({lat}). Może to zająć kilka minut.",                                    "Instalação em progresso ({lat}). Isto pode demorar vários minutos.");
        AddRow ("installed",    "Installation finished",    "Installation terminée",        "Instalación finalizada",   "Installazione terminata",  "Instalacja zakończona",    "Instalação concluída");
        // The en, fr, es and it columns contain {cur} and {lat}, but the pl and pt texts contain
        // neither token, so a replacement leaves those two columns unchanged.
        AddRow ("newer",        "Your version ({cur}) is newer than the latest available ({lat}).",         "Votre version ({cur}) est plus récente que la dernière disponible ({lat}).",                        "Tu versión ({cur}) es más nueva que la última disponible ({lat}).",      "La tua versione ({cur}) è più recente dell'ultima disponibile ({lat}).",     "Używasz nieopublikowanej wersji gry",                                                      "Estás a usar uma versão não publicada do jogo");
        AddRow ("error",        "An error has occurred during the download",    "Une erreur s'est produite pendant le téléchargement",  "Ha ocurrido un error durante la descarga", "Si è verificato un errore durante la fase di download",    "Podczas pobierania wystąpił błąd",     "Um erro ocorreu durante o download");
        AddRow ("deprecated",   "Please update Rentavex",   "Merci de mettre à jour Rentavex",  "Por favor actualiza Rentavex",   "Per favore, aggiorna il Rentavex",    "Proszę zaktualizować Rentavexa",   "Por favor, atualiza o Rentavex");

        // Button labels are stored in upper case in every column rather than converted when shown.
        AddRow ("refresh",      "REFRESH",                  "ACTUALISER",                   "REFRESCAR",                "RICARICA",                 "ODŚWIEŻ",              "ATUALIZAR");
        AddRow ("play",         "PLAY",                     "JOUER",                        "JUGAR",                    "GIOCA",                    "GRAJ",                 "JOGAR");
        AddRow ("install",      "INSTALL",                  "INSTALLER",                    "INSTALAR",                 "INSTALLA",                 "INSTALUJ",             "INSTALAR");
        AddRow ("uninstall",    "UNINSTALL",                "DÉSINSTALLER",                 "DESINSTALAR",              "DISINSTALLA",              "ODINSTALUJ",           "DESINSTALAR");
        AddRow ("update",       "UPDATE",                   "METTRE À JOUR",                "ACTUALIZAR",               "AGGIORNA",                 "ZAKTUALIZUJ",          "ATUALIZAR");
        AddRow ("repair",       "REINSTALL",                "RÉINSTALLER",                  "REINSTALAR",               "REINSTALLA",               "REINSTALUJ",           "REINSTALAR");

        AddRow ("dlErrIncomplete",          "Download incomplete",      "Téléchargement incomplet",     "Descarga incompleta",      "Download incompleto",      "Pobieranie niekompletne",  "Download incompleto");

        // The instErr prefix groups the installation failure messages. Each one begins with the
        // translated word for "Installation" followed by a colon.
        AddRow ("instErrNoFile",            "Installation: Cannot find the downloaded build",           "Installation: Impossible de trouver la build téléchargée",         "Instalación: No se puede encontrar el juego descargado",       "Installazione: Non è possibile trovare la versione scaricata",         "Instalacja: Nie można znaleźć pobranego buildu",                           "Instalação: Não é possível encontrar a versão transferida");
        AddRow ("instErrInvalidFile",       "Installation: The downloaded build is invalid",                                                "Installation: La build téléchargée est invalide",                          "Instalación: El juego descargado no es válido",                "Installazione: La versione scaricata non è valida",                    "Instalacja: Pobrany build jest niepoprawny",                               "Instalação: A versão transferida é inválida");
        AddRow ("instErrCantDeleteOld",     "Installation: Cannot remove an older installation",                                            "Installation: Impossible d'enlever une ancienne installation",             "Instalación: No se puede eliminar una instalación anterior",   "Installazione: Non è possibile rimuovere un'installazione precedente", "Instalacja: Nie można usunąć starej instalacji",                           "Instalação: Não foi possível remover uma instalação antiga");
        AddRow ("instErrCantRename",        "Installation: Cannot move the current installation to temporary storage",                      "Installation: Impossible de déplacer l'installation en cours vers un lieu de stockage temporaire", "Instalación: No se puede mover la instalación actual a almacenamiento temporal", "Installazione: Non è possibile spostare l'installazione attuale su una memoria temporanea",   "Instalacja: Nie można przenieść aktualnej instalacji do tymczasowej lokalizacji",   "Instalação: Não foi possível mover a instalação atual para o armazenamento temporário");
    }

    // This function searches the indicated row and returns it
    public Row GetRow(string in_RowString)
    {
        // Starts as null, which is the value returned when the ID is missing.
        Row targetRow = null;

        // Contains then IndexOf search the ID list twice, comparing strings exactly and
        // case-sensitively. For example, "play" is found at 18 and Rows[18] is returned.
        if (rowIDs.Contains(in_RowString))
        {
            targetRow = Rows[rowIDs.IndexOf(in_RowString)];

            return targetRow;
        }
        else
        {
            // The message names this table so that it can be told apart from the error logged by
            // Settings.GetRow. The caller still gets null and has to check for it before reading
            // any text.
            Debug.LogError("\"" + in_RowString + "\" is not a member of the \"UpdaterManagerTexts\" IDs enumeration.");
        }

        return targetRow;
    }

    /// <summary>
    /// Adds to rowIDs and Rows in the same call, which keeps position i in both lists pointing to
    /// the same entry.
    /// </summary>
    void AddRow(string ID, string en, string fr, string es, string it, string pl, string pt)
    {
        rowIDs.Add(ID);
        Rows.Add( new Row(ID, en, fr, es, it, pl, pt) );
    }

    // Utility class which can be found below
    private class NestedDB
    {
        // Explicit static constructor to tell C# compiler not to mark type as beforefieldinit
        static NestedDB()
        {
        }

        /// <summary>
        /// Created once, when Instance is first read, through the type initialization of this
        /// nested class.
        /// </summary>
        internal static readonly UpdaterManagerTexts instance = new UpdaterManagerTexts();
    }
}
}
