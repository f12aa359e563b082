/*
 * Builds, once, a lookup table of interface text in which each string key maps to one Row that
 * holds the same message in six languages, always passed in the order English, French, Spanish,
 * Italian, Polish, Portuguese. The private constructor fills two parallel lists through AddRow,
 * one of keys and one of Row objects, so that position i in the key list names position i in the
 * row list. Outside code reaches the table through Instance, whose nested holder creates it on
 * first read, and then calls GetRow with a key. GetRow finds the key's position and returns the
 * matching Row, or logs an error and returns null. Some texts carry braced placeholders that this
 * class never fills in, so whoever reads the row has to replace them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Translations
{
	/// <summary>
	/// The class is sealed and its constructor is private, so the single object made by NestedDB at
	/// the bottom is the only instance, and no subclass can create another.
	/// </summary>
	public sealed class Popups : DB
	{

		#pragma warning disable 0414 // suggests the following variable is never used (it is used in the Inspector).
		#pragma warning disable 0219 // suggests the initialized variable value is never used (it is used in Inspector).
		/// <summary>
		/// GetRow and AddRow both go through this property rather than the field. Assigning a new
		/// list here replaces the keys but leaves Rows unchanged. Whatever is assigned must
		/// therefore line up item for item with Rows, or GetRow will return the text of a different
		/// key.
		/// </summary>
		public List<string> rowIDs { get { return _rowIDs; } set { _rowIDs = value;} }
		/// <summary>
		/// Holds the Row objects in registration order. Rows[i] belongs to _rowIDs[i] only because
		/// AddRow appends to both lists in the same call. Removing, inserting or sorting in just
		/// one of the two lists shifts every later pairing by the same amount.
		/// </summary>
		public List<Row> Rows = new List<Row>();
		/// <summary>
		/// Backing list for rowIDs. It is public, so code can reach it directly as well as through
		/// the property, and the pairing rule given for Rows applies to it just the same.
		/// </summary>
		public List<string> _rowIDs = new List<string>();
		#pragma warning restore 0219
		#pragma warning restore 0414


		/// <summary>
		/// Registers the 51 rows below in this order. A row's index in both lists is its place in
		/// this sequence, counting from 0. Running the body a second time would append a duplicate
		/// of every key, and GetRow would still find only the first copy, because IndexOf returns
		/// the lowest match. Within this class, only the NestedDB holder calls it.
		/// </summary>
		private Popups()
		{
			
			// Index 0. Every AddRow call passes the key first and then the six texts in the fixed
			// language order. All seven parameters are plain strings, so swapping two arguments
			// stores a text under the wrong language without any error or warning.
			AddRow("cancelDownload",
			       "All downloaded data will be lost.\nHowever, you will keep the latest version you had installed.\nCancel anyways?",
			       "Toutes les données téléchargées vont être perdues.\nCependant, vous conserverez la dernière version installée.\nAnnuler quand même ?",
				   "Todos los datos descargados se perderán.\nSin embargo, mantendrás la última versión que hubieras instalado.\n¿Cancelar de todos modos?",
				   "Tutti i dati scaricati andranno persi.\nTuttavia verrà mantenuta comunque l'ultima versione installata.\nAnnullare ugualmente?",
				   "Wszystkie pobrane dane zostaną\u00A0utracone.\nZachowana zostanie najnowsza wersja, która była zainstalowana.\nCzy anulować mimo to?",
				   "Todos os dados descarregados serão perdidos.\nNo entanto, irás manter a última versão que tinhas instalada.\nCancelar de qualquer forma?"
			       );
			
			// Index 1. The \n escapes break the text into lines inside one string literal. A
			// multi-line message therefore needs only one key, and its line breaks travel with the
			// Row to wherever it is shown.
			AddRow("cancelInstall",
			       "All downloaded data will be lost.\nThe previously installed version should be restored, but data might not be retrievable.\nCancel anyways?",
			       "Toute les données téléchargées vont être perdues.\nL'installation précédente devrait être restaurée, cependant des données peuvent être perdues.\nAnnuler quand même ?",
				   "Todos los datos descargados se perderán.\nLa versión anterior debería restaurarse, pero los datos pueden no recuperarse.\nCancelar de todos modos?",
				   "Questo annullerà l'installazione. Tutti i dati scaricati andranno persi. La versione installata in precedenza dovrebbe essere ripristinata, ma i dati potrebbero non essere recuperabili.\nAnnullare comunque?",
				   "Wszystkie pobrane dane zostaną\u00A0utracone.\nPoprzednio zainstalowana wersja powinna zostać przywrócona, ale dane mogą\u00A0nie być możliwe do odzyskania.\nCzy anulować mimo to?",
				   "Isso irá cancelar a instalação. Todos os dados descarregados serão perdidos.\nA versão previamente instalada deverá ser restaurada, mas os dados podem não ser recuperáveis.\nCancelar de qualquer forma?"
			       );
			
			// Index 2. The texts here and at index 3 differ only in the operation they name. Each
			// still gets its own key, because the table stores finished sentences and has no way
			// to assemble one from parts.
			AddRow("installFinish",
			       "The game is still open.\nThe installation process needs you to close the game firstly.\nTo continue, please close the game.",
			       "Le jeu est toujours ouvert.\nL'installation nécessite que vous fermiez le jeu avant tout.\nPour continuer, merci de fermer le jeu.",
				   "El juego aún está abierto.\nEl proceso de instalación necesita que lo cierres primero.\nPara continuar, por favor cierra el juego.",
				   "Il gioco è ancora aperto.\nIl processo di installazione richiede innanzitutto la chiusura del gioco.\nPer continuare, chiudi il gioco.",
				   "Gra jest nadal uruchomiona.\nProces instalacji wymaga, aby gra została najpierw wyłączona.\nAby kontynuować, proszę wyłącz grę.",
				   "O jogo ainda está aberto.\nO processo de instalação precisa que primeiro feches o jogo.\nPara continuar, por favor, fecha o jogo."
			       );
			
			// Index 3. GetRow matches keys case-sensitively, so callers must spell uninstallFinish
			// with exactly this casing. "UninstallFinish" would log an error and return null.
			AddRow("uninstallFinish",
			       "The game is still open.\nThe uninstallation needs you to close the game firstly.\nTo continue, please close the game.",
			       "Le jeu est toujours ouvert.\nLa désinstallation nécessite que vous fermiez le jeu avant tout.\nPour continuer, merci de fermer le jeu.",
                   "El juego aún está abierto.\nLa desisnstalación necesita que lo cierres primero.\nPara continuar, por favor cierra el juego.",
                   "Il gioco è ancora aperto.\nLa disinstallazione richiede innanzitutto la chiusura del gioco.\nPer continuare, chiudi il gioco.",
                   "Gra jest nadal uruchomiona.\nProces dezinstalacji wymaga, aby gra została najpierw wyłączona.\nAby kontynuować, proszę wyłącz grę.",
                   "O jogo ainda está aberto.\nA desinstalação precisa que primeiro feches o jogo.\nPara continuar, por favor, fecha o jogo."
			       );
			
			// Index 4. This is a single-line text with no \n. The trailing ellipsis is part of the
			// stored string, so nothing needs to be appended when it is displayed.
			AddRow("waitingCloseGame",
			       "Waiting for the game to close completely...",
			       "Jeu en cours de fermeture...",
				   "Dando tiempo al juego a terminar de cerrarse...",
				   "In attesa che il gioco si chiuda completamente...",
				   "Oczekiwanie na całkowite zamknięcie gry...",
				   "Esperando que o jogo feche completamente..."
			       );
			
			// Index 5. Upper-case texts are stored already capitalised. Nothing in this class
			// changes letter case, so each translation must be written exactly as it should
			// appear, including the inverted question mark in the Spanish text.
			AddRow("quitQuestion",
			       "CLOSE?",
			       "FERMER ?",
				   "¿CERRAR?",
				   "CHIUDERE?",
				   "ZAMKNĄĆ?",
				   "FECHAR?"
			       );
			
			// Index 6. The key ends in capital MSG, and lookup is an exact comparison.
			// "quitDownloadingMsg" would therefore not match and would come back as null.
			AddRow("quitDownloadingMSG",
			       "A download is in progress.\nIf you close now, all downloaded data will be lost.\nAre you sure you want to close Rentavex?",
			       "Un téléchargement est en cours.\nSi vous fermez maintenant, les données téléchargées seront perdues.\nÊtes vous sûr de vouloir fermer le Rentavex ?",
				   "Hay una descarga en curso.\nSi cierras ahora, todos los datos descargados se perderán.\n¿Estás seguro de querer cerrar Rentavex?",
                   "È in corso un download.\nSe chiudessi ora il launcher, tutti i dati scaricati andranno persi...\nSei sicuro di voler chiudere il Rentavex launcher?",
                   "Trwa pobieranie plików.\nJeśli zamkniesz teraz program, wszystkie pobrane dane zostaną utracone.\nCzy na pewno chcesz zamknąć Rentavexa?",
                   "Um download está em progresso.\nSe fechares agora, todos os dados baixados serão perdidos.\nTens certeza que queres fechar o Rentavex?"
			       );

			// Index 7. The English text has four lines separated by \n. Each language's string is
			// stored on its own, so the number of lines can differ between translations without
			// affecting lookup.
			AddRow("quitInstallingMSG",
			       "An installation is in progress.\nIf you close now, game's files may be corrupted.\nRentavex will try to restore the previous version if available.\nAre you sure you want to close Rentavex?",
			       "Une installation est en cours.\nSi vous fermez maintenant, les fichiers pourraient être corrompus.\nLe Rentavex essaiera de restaurer la version précédente si il y en a une.\nÊtes vous sûr de vouloir fermer le Rentavex ?",
				   "Hay una instalación en curso.\nSi cierras ahora, los datos del juego pueden corromperse.\nRentavex tratará de abortar y deshacer la instalación.\n¿Estás seguro de querer cerrar Rentavex?",
				   "C'è un'installazione in corso.\nSe chiudessi adesso, i file di gioco potrebbero corrompersi.\nIl Rentavex cercherà di ripristinare una versione precedente se disponibile.\nSei sicuro di voler chiudere il Rentavex?",
				   "Trwa instalacja.\nJeśli zamkniesz teraz program, pliki gry mogą zostać uszkodzone.\nRentavex spróbuje przywrócić poprzednią wersję, jeśli jest dalej dostępna.\nCzy na pewno chcesz zamknąć Rentavexa?",
				   "Uma instalação está em progresso.\nSe fechares agora, os dados do jogo podem se corromper.\nO Rentavex tentará restaurar a versão anterior, se disponível.\nTens a certeza que queres fechar o Rentavex?"
			       );

			// Index 8. The Spanish and Portuguese texts are identical here. They are still passed
			// as two separate arguments, because AddRow takes exactly one value per language and
			// has no defaults or fallbacks.
			AddRow("uninstall",
			       "UNINSTALL",
			       "DÉSINSTALLER",
				   "DESINSTALAR",
				   "DISINSTALLA",
				   "ODINSTALUJ",
				   "DESINSTALAR"
			       );

			// Index 9. This key and the one at index 8 share a prefix but are different keys.
			// Contains and IndexOf compare whole strings, so a prefix never matches a longer key
			// and a longer key never matches its prefix.
			AddRow("uninstallCheck",
			       "Are you sure you want to uninstall this game data files?",
			       "Êtes-vous sûr de vouloir désinstaller ces fichiers de jeu ?",
				   "¿Estás seguro de querer desinstalar los datos de este juego?",
				   "Sei sicuro di voler disinstallare i file di dati del gioco?",
				   "Czy na pewno chcesz odinstalować pliki danych tej gry?",
				   "Tens a certeza que queres desinstalar os dados deste jogo?"
			       );

			// Index 10. Text starting with # is ordinary content. In this file, only braces appear
			// as placeholder-like markers, and this row has none, so it can be shown exactly as
			// stored.
			AddRow("downloadIncomplete",
			       "The download couldn't be finished correctly.\nPlease keep the Rentavex Launcher open and contact MelbeLio on the #rentavex_launcher channel in the linked Discord server.\nThank you.",
			       "Le téléchargement n'a pas pu être terminé correctement.\nVeuillez laisser le Rentavex Launcher ouvert et contactez MelbeLio sur le salon #rentavex_launcher (en anglais si c'est possible) sur le serveur Discord en lien.\nMerci",
				   "La descarga no pudo terminar correctamente.\nPor favor, mantén el Rentavex Launcher abierto y ponte en contacto con MelbeLio en el canal #rentavex_launcher (en inglés) u #only_es (en español) en el servidor de Discord vinculado.\nGracias.",
				   "Il download non ha potuto completarsi con successo.\nPer favore, non chiudere il Rentavex Launcher e contatta MelbeLio sul canale #rentavex_launcher (in inglese) del server di Discord.\nGrazie.",
				   "Pobieranie zakończyło się niepowodzeniem.\nProszę pozostawić otwarty Rentavex Launcher i skontaktować się z MelbeLio na kanale #rentavex_launcher (po angielsku) na załączonym serwerze Discord.\nDzięki.",
				   "O download não pôde ser finalizado corretamente.\nPor favor, mantém o Rentavex Launcher aberto e entra em contacto com MelbeLio no canal #rentavex_launcher (em inglês) no servidor Discord anexado.\nObrigado."
			       );

			// Index 11. The title, message and button text for one situation are three separate
			// keys at indices 11, 12 and 13. GetRow has no grouping, so each of the three has to
			// be fetched by its own ID.
			AddRow("crashedInstallTitle",
			       "Failed installation detected",
			       "Erreur d'installation détectée",
				   "Instalación fallida detectada",
				   "Installazione fallita rilevata",
				   "Wykryto uszkodzoną instalację",
				   "Falha na instalação detetada"
			       );

			// Index 12. The French text separates its sentences with spaces instead of \n, so it
			// displays on fewer lines than the others. Each language's line layout is decided by
			// its own string alone.
			AddRow("crashedInstallMsg",
			       "The Launcher has detected that last time it ran, it crashed before finishing the installation of this game.\nThe download has been preserved to allow the installation to be retried.\nDo you want to attempt installing the game again now? (Otherwise, the download will be removed.)",
			       "Le launcher a détecté un crash pendant l'installation de ce jeu lors de la session précédente. Le téléchargement a été conservé pour permettre de relancer l'installation. Voulez-vous relancer l'installation maintenant ? (Le téléchargement sera autrement supprimé.)",
				   "El Launcher ha detectado que la última vez que se ejecutó, crasheó antes de terminar la instalación de este juego.\nLa descarga se ha conservado para permitir reintentar la instalación.\n¿Quieres intentar instalar el juego de nuevo ahora? (Si cancelas, la descarga será eliminada.)",
				   "Il Launcher ha rilevato che l'ultima volta che era in esecuzione, si è chiuso in modo anomalo prima di terminare l'installazione di questo gioco.\nIl download è stato preservato per consentire all'installazione di essere recuperata.\nVuoi provare a installare il gioco nuovamente adesso? (Se annullerai, il download verrà rimosso.)",
				   "Launcher wykrył, że został nieoczekiwanie zamknięty przed zakończeniem instalacji gry.\nPobrane dane zostały zachowane, aby pozwolić na ponowienie instalacji.\nCzy chcesz jeszcze raz spróbować zainstalować grę? (W przeciwnym wypadku, pobrane dane zostaną usunięte.)",
				   "O Launcher detetou que da última vez que foi executado, falhou antes de terminar a instalação deste jogo.\nO download foi preservado para permitir que a instalação seja tentada novamente.\nQueres tentar instalar o jogo novamente agora? (Caso contrário, a transferência será removida.)"
			       );

			// Index 13. This is the last of the three crashedInstall keys. Their order in the
			// constructor only decides their indices and has no effect on lookup by ID.
			AddRow("crashedInstallResume",
			       "Install the game now",
			       "Installer le jeu maintenant",
				   "Instalar el juego ahora",
				   "Installare il gioco adesso",
				   "Zainstaluj grę teraz",
				   "Instalar o jogo agora"
			       );

			// Index 14. This short heading shares its prefix with the four keys that follow it.
			// All five are independent entries, and none of the later texts is derived from this
			// one.
			AddRow("notEnoughSpace",
			       "Not enough space",
			       "Pas assez de place",
				   "No hay suficiente espacio",
				   "Non c'è abbastanza spazio",
				   "Brak wolnego miejsca",
				   "Não há espaço suficiente"
			       );

			// Index 15. The texts contain {needed} and {free} as literal characters in all six
			// languages, and this class never replaces them. If a caller replaced {needed} with
			// 850 and {free} with 300, the English text would read "You need 850 MB to download
			// the game ... only 300 MB left."
			AddRow("notEnoughSpaceDownload",
			       "There isn't enough space as to download the game.\nYou need {needed} MB to download the game and, later, you will need more to install it, but your disk has only {free} MB left.",
			       "Il n'y a pas assez d'espace pour télécharger le jeu.\nVous avez besoin de {needed} MB de libre et, plus tard, vous aurez besoin d'encore plus pour l'installation, mais votre disque n'a que {free} MB restant.",
				   "No hay espacio suficiente para descargar el juego.\nNecesitas {needed} MB para descargar el juego y, después, necesitarás más para instalarlo, pero tu disco sólo tiene {free} MB libres.",
				   "Non c'è abbastanza spazio per scaricare il gioco.\nHai bisogno di {needed} MB per scaricare il gioco e, successivamente, ne avrai bisogno di altri per installarlo, ma il tuo disco ha solamente {free} MB residui.",
				   "Nie masz wystarczającej ilości miejsca, aby pobrać grę.\nPotrzebujesz {needed} MB, aby pobrać samą grę, później, będziesz potrzebował więcej do instalacji, a na twoim dysku zostało tylko {free} MB wolnego miejsca.",
				   "Não há espaço suficiente para transferir o jogo.\nPrecisas de {needed} MB para transferir o jogo e, depois, precisarás de ainda mais para instalar, mas o teu disco possui apenas {free} MB restantes."
			       );

			// Index 16. This row uses the same two placeholder names as index 15. Replacement by
			// name only works if every one of the six strings spells both names exactly, braces
			// included.
			AddRow("notEnoughSpaceInstall",
			       "There isn't enough space as to install the game.\nYou need {needed} MB to install the game, but your disk has only {free} MB left.",
			       "Il n'y a pas assez d'espace pour installer le jeu.\nVous avez besoin de {needed} MB de libre, mais votre disque n'a que {free} MB restant.",
				   "No hay espacio suficiente para instalar el juego.\nNecesitas {needed} MB para instalar el juego, pero tu disco sólo tiene {free} MB libres.",
				   "Non c'è abbastanza spazio per installare il gioco.\nHai bisogno di {needed} MB per installare il gioco, ma il tuo disco ha solamente {free} MB residui.",
				   "Nie masz wystarczającej ilości miejsca, aby zainstalować grę.\nPotrzebujesz {needed} MB, aby zainstalować grę, a na twoim dysku zostało tylko {free} MB wolnego miejsca.",
				   "Não há espaço suficiente para instalar o jogo.\nVocê precisa de {needed} MB para instalar o jogo, mas seu disco possui apenas {free} MB restantes."
			       );

			// Index 17. This is the third row that uses {needed} and {free}. Keeping both names
			// inside braces in every language lets a by-name replacement produce a complete
			// sentence in whichever language is chosen.
			AddRow("notEnoughSpaceLauncher",
			       "There isn't enough free space as to update the Rentavex Launcher.\nYou need {needed} MB to update it, but your disk has only {free} MB left.",
			       "Il n'y a pas assez d'espace libre pour mettre à jour le Rentavex Launcher.\n{needed} MB sont nécessaires pour la mise à jour, votre disque dur n'a que {free} MB de libre.",
				   "No hay espacio suficiente para actualizar el Rentavex Launcher.\nNecesitas {needed} MB para actualizarlo, pero tu disco sólo tiene {free} MB libres.",
				   "Non c'è abbastanza spazio per aggiornare il Rentavex Launcher.\nHai bisogno di {needed} MB per installare il gioco, ma il tuo disco ha solamente {free} MB residui.",
				   "Nie masz wystarczającej ilości miejsca, aby zaktualizować Rentavex Launcher'a.\nPotrzebujesz {needed} MB, aby go zaktualizować, a na twoim dysku zostało tylko {free} MB wolnego miejsca.",
				   "Não há espaço suficiente para atualizar o Rentavex Launcher.\nPrecisas de {needed} MB para atualizá-lo, mas o teu disco possui apenas {free} MB restantes."
			       );

			// Index 18. This row uses the different placeholder names {sub} and {disk}, so code
			// that fills only {needed} and {free} would leave them untouched. With {sub} replaced
			// by 550 and {disk} by C:, the English text reads "Please free at least 550 MB on your
			// disk C: to continue."
			AddRow("notEnoughSpaceFree",
			       "Please free at least {sub} MB on your disk {disk} to continue.",
			       "Libérez au moins {sub} MB sur votre disque dur {disk} pour continuer.",
				   "Por favor libera al menos {sub} MB de tu disco {disk} para continuar.",
				   "Per favore, libera almeno {sub} MB sul tuo disco {disk} per continuare.",
				   "Proszę zwolnić przynajmniej {sub} MB na twoim dysku {disk}, aby kontynuować.",
				   "Por favor, liberta pelo menos {sub} MB no teu disco {disk} para continuar."
			       );

			// Index 19. The _popup suffix is part of the key itself, so GetRow must be called with
			// the full "stateNoConnexion_popup" and not a shortened form.
			AddRow("stateNoConnexion_popup",
			       "The Rentavex Launcher can't stablish a connection to the Internet.\nThis can be either due to your computer not being connected or your firewall preventing the connexion.\nYou may retry later, after checking both possible causes.",
			       "Le Rentavex Launcher ne peut pas établir de connexion internet.\nCela peut être dû au fait que votre ordinateur n'est pas connecté ou que votre pare-feu empêche la connexion.\nVous pourrez réessayer plus tard, après avoir vérifié ces deux possibles causes.",
				   "El Rentavex Launcher no puede conectarse a Internet.\nEsto puede ser porque tu ordenador no tenga conexión o porque tu firewall esté impidiendo la conexión.\nPuedes probar de nuevo más tarde, tras comprobar ambas posibles causas.",
				   "Il Rentavex Launcher non riesce a stabilire una connessione a Internet.\nCiò potrebbe essere determinato dal fatto che il tuo computer non sia connesso o che il tuo firewall impedisca la connessione.\nPuoi riprovare più tardi dopo aver controllato entrambe le possibili cause.",
				   "Rentavex Launcher nie może nawiązać połączenia z internetem.\nMoże być to spowodowane rozłączeniem twojego komputera z siecią lub blokadą przez firewall.\nProszę spróbować ponownie, po sprawdzeniu powyższych przyczyn.",
				   "O Rentavex Launcher não pôde estabelecer uma conexão com a Internet.\nIsso pode ser por que seu computador não está conectado ou o teu firewall está a impedir a conexão.\nPodes tentar mais tarde, após verificar ambas as possíveis causas."
			       );

			// Index 20. The apostrophes and the ellipsis sit inside ordinary C# string literals
			// without escaping. Only double quotes and backslashes would need a backslash in front
			// of them.
			AddRow("stateNewer_popup",
			       "This is awkward... you shouldn't really be here.\nIf you don't know how you ended up with a version of the game newer than the latest published version, feel free to let us know in the #rentavex_launcher channel in the linked Discord server and we'll check what has been the problem.",
			       "C'est étrange... Vous ne devriez pas être dans cette situation.\nSi vous ne savez pas comment vous vous êtes retrouvés avec une version du jeu plus récente que la dernière version publiée, merci de nous contacter sur le channel #rentavex_launcher du serveur Discord, et nous verrons ça ensemble d'où viens le problème.",
				   "Esto es raro... en realidad no deberías estar aquí.\nSi no sabes cómo has acabado teniendo una versión del juego más nueva que la más reciente publicada, no dudes en hacérnoslo saber en el canal #rentavex_launcher (en inglés) u #only_es (en español) del servidor de Discord vinculado, y miraremos cuál ha sido el problema.",
				   "Che strano...non dovresti essere qui.\nSe non sai come sei riuscito a ottenere una nuova versione del gioco rispetto a quella precedentemente rilasciata, avvisaci nel canale #rentavex_launcher (in inglese) nel server di Discord e provvederemo a capire quale problema sia accaduto.",
                   "To trochę niezręczne... nie powinno cię tutaj w ogóle być.\nJeżeli nie wiesz, jakim cudem posiadasz nowszą wersję\u00A0gry, niż ostatnia opublikowana wersja, nie krępuj się i powiadom nas na kanale #rentavex_launcher na załączonym serwerze Discorda, a my sprawdzimy co jest nie tak.",
                   "Isto é estranho... não devias mesmo estar aqui.\nSe não sabes como acabaste com uma versão do jogo mais recente do que a última versão publicada, não hesites em nos informar no canal #rentavex_launcher no servidor Discord vinculado e verificaremos qual é o problema."
			       );

			// Index 21. \n\n produces an empty line between paragraphs. The Polish text escapes
			// its inner double quotes as \" and ends with a space, and that space is stored as
			// part of the string.
			AddRow("stateMaintenanceMode_popup",
			       "We are currently performing some updates in our online database and have found the need to temporarily disable the online functions of the Launcher.\n\nWe should be able to finish these updates and restore the Launcher back to normal operation in a few minutes, so please try again later (without spamming the refresh button, though).\n\nSorry for the inconvenience and thank you for your patience.",
			       "Nous procédons actuellement à des mises à jour internes. Les fonctions en ligne du launcher sont temporairement désactivées.\n\nMerci de relancer le launcher d'ici quelques minutes (merci de ne pas spammer le bouton d'actualisation).\n\nNous sommes désolés pour la gêne occasionnée et vous remercions de votre patience.",
				   "Estamos haciendo algunas actualizaciones en nuestra base de datos online, para lo que hemos necesitado desactivar las funciones online del Launcher.\n\nDeberíamos terminar estas actualizaciones y restaurar el Launcher a su operación normal en unos minutos, así que vuelve a intentarlo más tarde (pero sin romper el botón de recargar, por favor).\n\nPerdón por las molestias y gracias por tu paciencia.",
				   "Al momento stiamo effettuando alcuni aggiornamenti nel nostro database online e abbiamo necessità di disabilitare temporaneamente le funzioni online del Launcher.\n\nDovremmo aver finito questi aggiornamenti e ripristinato le funzioni di base del Launcher in pochi minuti, quindi provate di nuovo più tardi (senza premere continuamente il pulsante di ricarica, comunque).\n\nCi scusiamo per l'inconveniente e vi ringraziamo per la vostra pazienza.",
                   "Jesteśmy w trakcie aktualizacji naszych baz danych na serwerach, przez co funkcje online launchera zostały tymczasowo wyłączone.\n\nAktualizacja (a co za tym idzie przywrócenie pełnej funkcjonalności launchera) powinna zakończyć\u00A0się w ciągu kilku następnych minut. Prosimy o cierpliwość (i o powstrzymanie się od spamowania przycisku \"odśwież\").\n\nPrzepraszamy za niedogodności i dziękujemy za twoją\u00A0cierpliwość. ",
                   "Estamos de momento a efetuar algumas atualizações na nossa base de dados online e verificámos a necessidade de desativar temporariamente as funções online do Launcher.\n\nDevemos conseguir terminar estas atualizações e repor o funcionamento normal do Launcher dentro de alguns minutos, por isso, tenta novamente mais tarde (sem spammar o botão de atualização).\n\nLamentamos o incómodo e agradecemos a vossa paciência."
			       );

			// Index 22. This is the longest of the tooltip texts, written as four lines in
			// English. Keys containing tooltip are looked up like any other key, because GetRow
			// does not treat any suffix or segment specially.
			AddRow("pluginsFolder_tooltip",
			       "LyokoAPI allows you to use Plugins with some Code Lyoko fangames.\nLyokoAPI receives data from the games and sends it to your Plugins.\nThis integration still in development allows a growing list of verified plugins to work with Orvane's Code Lyoko fangames.\nJoin LyokoAPI on their Discord server to find the available plugins and get more information.",
			       "LyokoAPI vous permet d'utiliser des plugins avec les fangames Code Lyoko.\nLyokoAPI reçoit les données de ces jeux et les envoie à vos plugins.\nIl existe une liste croissante de plugins vérifiés fonctionnant avec ces fangames.\nRejoignez LyokoAPI sur leur serveur Discord pour trouver les plugins disponibles et obtenir plus d’informations.",
				   "LyokoAPI permite usar Plugins con algunos juegos fan de Código Lyoko.\nLyokoAPI recibe datos de los juegos y la envía a tus Plugins.\nEsta integración aún en desarrollo permite que una creciente lista de Plugins verificados funcionen con los juegos fan de Código Lyoko de Orvane.\nÚnete a LyokoAPI en su servidor de Discord para descubrir la lista de plugins disponibles y obtener más información.",
				   "LyokoAPI ti permette di utilizzare i plugins su alcuni giochi fan-game di Code Lyoko.\nLyokoAPI riceve dati dai giochi e li invia ai tuoi plugins.\nÈ presente una lista di plugins verificati in continuo aumento che funzionano sui giochi fan-game di Code Lyoko di Orvane.\nUnisciti a LyokoAPI sul loro server Discord per ricercare plugins disponibili e ottenere maggiori informazioni.",
                   "LyokoAPI pozwala na używanie Wtyczek z niektórymi fanowskimi grami Code Lyoko.\nLyokoAPI odbiera dane z gier i przesyła je do twoich Wtyczek.\nCiągle rośnie lista zweryfikowanych wtyczek, które działają z grami Orvane w uniwersum Code Lyoko.\nDołącz do LyokoAPI na ich serwerze Discord, aby znaleźć dostępne wtyczki i dowiedzieć się\u00A0więcej.",
                   "LyokoAPI permite-te usar Plugins com alguns fangames de Code Lyoko.\nLyokoAPI recebe dados dos jogos e os envia aos teus Plugins.\nEssa integração, ainda em desenvolvimento, permite que uma crescente lista de plugins verificados funcionem com os fangames de Code Lyoko do Orvane.\nJunta-te ao LyokoAPI no servidor de Discord deles para encontrar plugins disponíveis e obter mais informações."
			       );

			// Index 23. This is an alternative to the text at index 22. Nothing in this class
			// chooses between the tooltip keys, so the caller decides which ID to request.
			AddRow("pluginsFolder_tooltip_unavGame",
			       "This game does not integrate LyokoAPI as of now, so you cannot use this feature at the moment.",
			       "Ce jeu n'intègre pas LyokoAPI, cette fonction n'est pas utilisable pour l'instant.",
				   "Este juego no integra LyokoAPI por ahora, así que de momento no puedes usar esta característica.",
				   "Questo gioco non contempla LyokoAPI al momento, quindi per adesso non puoi utilizzare questa funzione.",
				   "Ta gra nie integruje się jeszcze z LyokoAPI, więc nie możesz użyć w tym momencie tej opcji.",
				   "Este jogo não é integrado ao LyokoAPI por agora, então não podes usar este recurso de momento."
			       );

			// Index 24. This is a further tooltip variant. The French string splits into two lines
			// with \n while the English one stays on a single line, because each language keeps
			// its own layout.
			AddRow("pluginsFolder_tooltip_MacOS",
			       "LyokoAPI plugins are not yet available on MacOS due to software limitations. Sorry for the inconvenience.",
			       "Les plugins de la LyokoAPI ne sont pas disponibles pour l'instant pour MacOS dû à des limites techniques.\nMerci de votre compréhension.",
				   "Los plugins de LyokoAPI aún no están disponibles para MacOS debido a limitaciones de software. Disculpa las molestias.",
				   "I plugins LyokoAPI non sono disponibili su MacOS a causa delle limitazioni del software. Ci dispiace per l'inconveniente.",
				   "Pluginy LyokoAPI nie są jeszcze dostępne na MacOS z powodu ograniczeń oprogramowania. Przepraszamy za niedogodności.",
				   "Os plugins de LyokoAPI ainda não estão disponíveis no MacOS devido às limitações de software. Desculpa pela inconveniência."
			       );

			// Index 25. Short button labels and long messages use the same Row shape, so this
			// label also needs all six language arguments.
			AddRow("pluginsFolder_discord",
			       "Join LyokoAPI on Discord",
			       "Rejoignez LyokoAPI sur Discord",
				   "Únete a LyokoAPI en Discord",
				   "Unisciti a LyokoAPI su Discord",
				   "Dołącz do LyokoAPI na Discordzie",
				   "Junta-te ao LyokoAPI no Discord"
			       );

			// Index 26. This heading opens the dataSecurity keys at indices 26 to 30. Each of them
			// is a separate entry found by its full ID.
			AddRow("dataSecurity",
			       "Anonymous data",
			       "Données anonymes",
				   "Datos anónimos",
				   "Dati anonimi",
				   "Anonimowe dane",
				   "Dados anônimos"
			       );

			// Index 27. The <u> and </u> tags are stored as literal characters in all six texts.
			// Whether they show as underlining depends on the text component that displays the
			// string, not on anything in this class.
			AddRow("dataSecurity_Disclaimer",
			       "We collect some anonymous data about the usage of the Launcher through Unity Analytics.\nThis includes general statistical information such as the number of sessions you create or useful information such as the details of the crashes you encounter so that we can fix them. No other specifical information about how you use the Launcher is collected.\nHowever, you can always opt-out from this information sharing or request a copy of the data Unity Analytics keeps about you, but keep in mind that you <u>cannot opt-in again</u> afterwards.",
			       "Nous collectons des données anonymes sur l'utilisation du Launcher via Unity Analytics.\nCela inclut des informations statistiques générales telles que le nombre de sessions, ou le détail des incidents que vous rencontrez afin que nous puissions les résoudre. Aucune autre information spécifique sur la manière dont vous utilisez le Launcher n'est collectée.\nToutefois, vous pouvez toujours vous désabonner de ce partage d'informations ou demander une copie des données que Unity Analytics conserve à votre sujet, mais gardez à l'esprit que vous <u>ne pouvez plus vous ré-inscrire ultérieurement</u>.",
				   "Recolectamos algunos datos anónimos sobre el uso del Launcher a través de Unity Analytics.\nEsto incluye información estadística general como el número de sesiones que crees o información de utilidad como los detalles de los fallos que te ocurran de modo que podamos arreglarlos. Ningún otro tipo de información específica sobre tu uso del Launcher se recolecta.\nSin embargo, siempre puedes solicitar salir de la recolección de datos o solicitar una copia de los datos que Unity Analytics tiene sobre tí, pero ten en cuenta que <u>no se puede volver a la recolección de datos</u> una vez se ha salido.",
				   "Noi raccogliamo alcuni dati anonimi riguardo l'utilizzo del Launcher attraverso Unity Analytics.\nQuesti ultimi includono informazioni statistiche generali come il numero delle sessioni create ma anche informazioni più importanti come i dettagli dei crash avvenuti affinchè noi possiamo risolverli. Non verrà prelevato nessun altro tipo di informazione specifica.\nTuttavia, puoi sempre rinunciare a questa condivisione di informazioni o richiedere una copia dei dati Unity Analytics che ti riguardano, ma tieni in mente che <u>non sarà possibile riattivare quest'impostazione</u> in seguito.",
                   "Zbieramy pewne anonimowe dane dotyczące użycia Launchera za pomocą Unity Analytics.\nZbierane dane dotyczą ogólnych informacji statystycznych, takich jak ilość utworzonych sesji lub przydatnych informacji, takich jak szczegóły napotkanych crashy, przydatne w procesie naprawiania błędów. Żadne inne szczegółowe dane dotyczące użycia Launchera nie są\u00A0zbierane.\nMasz jednak zawsze możliwość zrezygnowania z udostępniania tych danych lub zarządać kopii wszystkich danych, które zebrało Unity Analytics, pamiętaj jednak, że <u>nie będziesz miał możliwości ponownego włączenia tej opcji</u> po rezygnacji.",
                   "Nós coletamos alguns dados anônimos sobre o uso do Launcher através do Unity Analytics.\nIsso inclui informações de estatísticas gerais como número de sessões que crias ou informações úteis como detalhes de crashes que encontres para que possamos corrigí-los. Nenhuma outra informação específica sobre como utilizas o Launcher é coletada.\nNo entanto, podes sempre optar por não partilhar essas informação ou requisitar uma copia dos dados que a Unity Analytics tem sobre ti, mas lembra-te que tu <u>não podes voltar atrás depois</u>."
			       );

			// Index 28. This is a complete sentence with no placeholders or tags, so the stored
			// text can be displayed exactly as it is.
			AddRow("dataSecurity_OptedOut",
			       "You have already opted out from the anonymous data collection. This action cannot be undone, so there's not much to do here.",
			       "Vous avez déjà choisi de ne pas participer à la collecte de données anonyme. Cette action ne peut pas être annulée, il n’y a donc rien à faire ici.",
				   "Ya has optado por salirte del programa de recolección de datos anónimos. Esta acción no se puede deshacer, así que no hay mucho más que puedas hacer aquí.",
				   "Hai già rinunciato al raccoglimento dei dati anonimi. Quest'azione non può essere annullata, dunque non c'è molto da fare qui.",
				   "Już zrezygnowałeś z anonimowego udostępniania danych. Nie można tej decyzji cofnąć, więc nie ma tu nic do roboty.",
				   "Já optaste por sair do programa de recolha de dados anônimos. Essa opção não pode ser desfeita, então não há muito mais que fazer aqui."
			       );

			// Index 29. All five dataSecurity keys start with the same prefix, but lookup never
			// uses prefixes. Renaming one key means updating every caller that passes it.
			AddRow("dataSecurity_Manage",
			       "Check my options",
			       "Vérifier mes options",
				   "Comprobar mis opciones",
				   "Controlla la mie opzioni.",
				   "Sprawdź moje opcje",
				   "Verificar as minhas opções"
			       );

			// Index 30. This row has no placeholder for error details, so any specific reason for
			// the failure has to be shown outside this text.
			AddRow("dataSecurity_Error",
			       "An error has occurred while fetching the URL where you can manage your choices.\nPlease try again later.",
			       "Une erreur s'est produite lors de la reception de l'URL où vous pouvez gérer vos choix.\nMerci de réessayer plus tard.",
				   "Ha ocurrido un error al obtener la URL donde puedes ajustar tus opciones.\nPor favor vuelve a intentarlo más tarde.",
				   "Si è verificato un errore durante il recupero dell'URL dove è possibile gestire le tue scelte.\nRitenta più tardi, per favore",
				   "Nastąpił błąd podczas pobierania URL, dzięki któremu możesz zarządzać swoimi wyborami.\nProszę spróbować ponownie później.",
				   "Um erro ocorreu durante a busca do URL onde podes gerir as tuas escolhas.\nPor favor, tenta mais tarde."
			       );

			// Index 31. This starts the ten knownIssues keys at indices 31 to 40, which are split
			// into button labels, titles and body texts.
			AddRow("knownIssues_buttonGeneric",
			       "KNOWN ISSUES",
			       "PROBLÈMES CONNUS",
				   "PROBLEMAS CONOCIDOS",
				   "ERRORI RICONOSCIUTI",
				   "ZNANE BŁĘDY",
				   "ERROS CONHECIDOS"
			       );

			// Index 32. Several languages keep the English word here. The row still takes six
			// separate strings, because AddRow requires every language argument.
			AddRow("knownIssues_buttonSoftlock",
			       "SOFTLOCK",
			       "SOFTLOCK",
				   "BLOQUEO DE PROGRESIÓN",
				   "SOFTLOCK",
				   "SOFTLOCK",
				   "BLOQUEIO DE PROGRESSÃO"
			       );

			// Index 33. This is the last of the three button labels. Its position right after
			// index 32 affects only its index, not how it is found.
			AddRow("knownIssues_buttonCrash",
			       "CRASH",
			       "CRASH",
				   "CUELGUE",
				   "CRASH",
				   "CRASH",
				   "CRASH"
			       );

			// Index 34. The titles at indices 34 to 36 follow the same generic, softlock and crash
			// order as the buttons at 31 to 33. Each is still reached only by its own key.
			AddRow("knownIssues_titleGeneric",
			       "KNOWN ISSUES DETECTED",
			       "PROBLÈMES CONNUS DÉTECTÉS",
				   "PROBLEMAS CONOCIDOS DETECTADOS",
				   "ERRORI RICONOSCIUTI RILEVATI",
				   "WYKRYTO ZNANE BŁĘDY",
				   "ERROS CONHECIDOS DETETADOS"
			       );

			// Index 35. The texts are stored in capitals like the matching button at index 32,
			// since this class applies no case change of its own.
			AddRow("knownIssues_titleSoftlock",
			       "SOFTLOCKS DETECTED",
			       "SOFTLOCKS DÉTECTÉS",
				   "BLOQUEOS DE PROGRESIÓN DETECTADOS",
				   "SOFTLOCK RILEVATI",
				   "WYKRYTO SOFTLOCK'I",
				   "BLOQUEIO DE PROGRESSÃO DETETADO"
			       );

			// Index 36. This is the crash title matching the button at index 33, again stored
			// entirely in upper case.
			AddRow("knownIssues_titleCrash",
			       "CRASHES DETECTED",
			       "CRASHS DÉTECTÉS",
				   "CUELGUES DETECTADOS",
				   "CRASH RILEVATI",
				   "WYKRYTO CRASH'E",
				   "CRASH DETETADO"
			       );

			// Index 37. Every language ends this text with a colon. Whatever is displayed after it
			// is not stored in this row.
			AddRow("knownIssues_contentBefore",
			       "Some important issues are making this version of the game unplayable for some users:",
			       "Certains problèmes importants rendent cette version du jeu injouable pour certains utilisateurs :",
				   "Algunos problemas importantes están haciendo que esta versión del juego sea injugable para algunos usuarios:",
				   "Alcuni errori importanti stanno rendendo questa versione del gioco ingiocabile per alcuni utenti:",
				   "Kilka poważnych błędów uniemożliwia grę części użytkowników:",
				   "Alguns problemas importantes estão a tornar esta versão do jogo impossível de jogar para alguns utilizadores:"
			       );

			// Index 38. This is one of two alternative closing texts, and its key ends in
			// _unavailable. The other key, at index 39, differs only by the missing "un". Exact
			// matching keeps the two apart, so a typo here would select the other text.
			AddRow("knownIssues_contentAfter_unavailable",
			       "The fixes are underway, check the Changelog below and update to a new version when it becomes available.",
			       "Des corrections sont en cours, consultez le Changelog ci-dessous et mettez à jour vers une nouvelle version lorsqu'elle sera disponible.",
				   "Las correcciones están en camino, comprueba el Changelog abajo y actualízate a una nueva versión cuando esté disponible.",
				   "Le correzioni sono in arrivo, controlla il Changelog qui sotto e procedi con l'aggiornamento quando sarà disponibile.",
				   "Poprawki są w drodze, sprawdź Changelog poniżej i zaktualizuj grę do najnowszej wersji, kiedy tylko będzie dostępna.",
				   "As correções estão em progresso, consulta o Changelog abaixo e atualiza para uma nova versão quando esta estiver disponível."
			       );

			// Index 39. This is the counterpart of index 38. Both rows exist at the same time, and
			// the caller picks one by key.
			AddRow("knownIssues_contentAfter_available",
			       "There is an update available. Please download it to receive the latest fixes.",
			       "Une mise à jour est disponible. Téléchargez-là pour recevoir les derniers correctifs.",
				   "Hay una actualización disponible. Por favor, descárgala para recibir las últimas correcciones.",
				   "C'è un aggiornamento disponibile. Per favore, scaricalo per ricevere le ultime correzioni.",
				   "Dostępna jest aktualizacja. Pobierz ją, aby otrzymać najnowsze poprawki.",
				   "Existe uma atualização disponível. Descarregua-a para receber as últimas correções."
			       );

			// Index 40. This is the last knownIssues key, a single short line with no
			// placeholders.
			AddRow("knownIssues_changelog",
			       "More information in the Changelog",
			       "Plus d'informations dans le Changelog",
				   "Más información en el Changelog",
				   "Maggiori informazioni nel Changelog",
				   "Więcej informacji w Changelog'u",
				   "Mais informações no Changelog"
			       );

			// Index 41. \n\n leaves a blank line after the first sentence. Names that appear in
			// the text are plain characters and are not looked up or replaced anywhere in this
			// class.
			AddRow("about_content",
			       "A Launcher created for Orvane's Code Lyoko FanGames.\n\nCreated by MelbeLio.\nDesign by Beltator.",
			       "Un launcher créé pour les fangames Code Lyoko d'Beltator.\n\nCréé par MelbeLio.\nDesign par Beltator.",
				   "Un Launcher creado para los Juegos Fan de Código Lyoko de Orvane.\n\nCreado por Dragón Groar.\nDiseño por Beltator.",
				   "Un Launcher creato per i giochi Code Lyoko FanGames di Orvane.\n\nCreato da MelbeLio.\nDesign di Beltator.",
				   "Launcher stworzony dla fanowskich gier Orvane w uniwersum Code Lyoko.\n\nStworzone przez MelbeLio.\nZaprojektowane przez Beltator.",
				   "Um Launcher criado para os FanGames de Code Lyoko do Orvane.\n\nCriado por MelbeLio.\nDesign por Beltator."
			       );

			// Index 42. This is a short link label. The same wording appears in a longer form at
			// index 40, but the two are independent rows.
			AddRow("about_changelog",
			       "See the Changelog",
			       "Consulter le Changelog",
				   "Ver el Changelog",
				   "Controlla il Changelog",
				   "Zobacz changelog",
				   "Vê o Changelog"
			       );

			// Index 43. This starts the three password keys at indices 43 to 45, each fetched
			// separately by its own ID.
			AddRow("passwordAsk",
			       "PASSWORD REQUIRED",
			       "MOT DE PASSE REQUIS",
				   "CONTRASEÑA REQUERIDA",
				   "PASSWORD RICHIESTA",
				   "WYMAGANE HASŁO",
				   "SENHA NECESSÁRIA"
			       );

			// Index 44. This is a one-line message. Its key is distinct from passwordAsk and
			// passwordCheck even though all three share the same prefix.
			AddRow("passwordErr",
			       "Password mismatch",
			       "Erreur de mot de passe",
				   "Contraseña incorrecta",
				   "Corrispondenza della password inserita - errata",
				   "Nieprawidłowe hasło",
				   "Senha incorreta"
			       );

			// Index 45. This is the label of the third password key. The Spanish and Portuguese
			// texts are identical here, as they are at index 8.
			AddRow("passwordCheck",
			       "Validate",
			       "Valider",
				   "Validar",
				   "Convalidata",
				   "Potwierdź",
				   "Validar"
			       );

			// Index 46. This title carries the unix_ prefix, while the two body texts after it use
			// linux_ and mac_. All three keys therefore have to be spelled out separately by
			// callers.
			AddRow ("unix_desktopWarning_title",
				"WARNING",
				"ATTENTION",
				"AVISO",
				"ATTENZIONE",
				"UWAGA",
				"AVISO"
				);

			// Index 47. The French text uses \n\n where the other languages use \n, so it shows
			// one extra blank line.
			AddRow ("linux_desktopWarning",
				"On some Linux distributions, this launcher may not be able to write the game's files to the disk on the folder you are running it .\nIf you encounter any problem, please move the launcher's folder to the desktop or ensure the launcher can write to its own folder with the chmod command.\nThanks.",
				"Sur certaines distributions Linux, le launcher peut ne pas être en mesure d'écrire les fichiers du jeu sur le disque dans le dossier où vous l'exécutez.\n\nSi vous rencontrez un problème, déplacez le dossier du launcher sur le bureau ou assurez-vous que le launcher puisse écrire dans son propre dossier avec la commande chmod.\nMerci.",
				"En algunas distribuciones Linux, este launcher puede no tener permisos para escribir los archivos del juego al disco en la carpeta en la que se está ejecutando.\nSi encuentras algún problema, por favor mueve la carpeta del launcher al escritorio o asegúrate de que el launcher puede escribir en su propia carpeta con el comando chmod.\nGracias.",
				"Su alcune distribuzioni Linux, questo launcher potrebbe non essere in grado di scrivere i file di gioco sul disco nella cartella  su cui il gioco è in esecuzione.\nNel caso in cui dovessi incontrare qualche problema, per favore, sposta la cartella del launcher sul desktop o assicurati che il programma possa scrivere sulla sua propria cartella con il comando chmod.\nGrazie.",
				"Na niektórch dystrybucjach Linux'a, ten launcher może nie mieć możliwości zapisu plików gry na dysku, w katalogu z którego został uruchomiony.\nJeżeli natrafisz na jakiś problem, proszę przenieś folder launchera na pulpit lub upewnij się, że launcher może dokonywać operacji zapisu w swoim folderze, za pomocą\u00A0komendy chmod.\nDzięki.",
				"Em algumas distribuições Linux este launcher pode não ser capaz de escrever os ficheiros do jogo no disco da pasta onde o estás a correr.\nSe encontrares algum problema, por favor move a pasta do launcher para o ambiente de trabalho, ou assegura-te de que o launcher pode escrever na sua própria pasta com o comando chmod.\nObrigado."
				);

			AddRow ("mac_desktopWarning",
				"On some of the older MacOS computers, this launcher may not work properly if the app bundle is not located directly in your desktop due to file writing permissions.\nIf you encounter any problem, please move the app bundle to your desktop and try again.\nThanks.",
				"Sur certains ordinateurs MacOS plus anciens, le launcher peut ne pas fonctionner correctement si le paquet d'applications n'est pas situé directement sur votre bureau (en raison des autorisations d'écriture de fichiers).\nSi vous rencontrez un problème, déplacez le paquet d'applications sur votre bureau et réessayer.\nMerci.",
				"En algunos MacOS antiguos, este launcher puede no funcionar correctamente si el app bundle no está directamente en tu escritorio debido a los permisos de escritura de archivos.\nSi encuentras algún problema, por favor, mueve el app bundle del launcher al escritorio y vuelve a intentarlo.\nGracias.",
				"Su alcuni dei vecchi computer MacOS, questo launcher potrebbe non essere in grado di funzionare correttamente se il bundle dell'app non si trova direttamente sul desktop a causa dei permessi di scrittura dei file.\nNel caso in cui dovessi incontrare qualche problema, per favore, sposta il bundle dell'app sul tuo desktop e riprova.\nGrazie.",
				"Na niektórych starszych wersjach systemu macOS, launcher może nie działać prawidłowo, jeżeli aplikacja nie jest umieszczona bezpośrednio na biurku, z powodu ograniczonych uprawnień do zapisu plików.\nJeżęli natrafisz na jakiś\u00A0problem, proszę przenieś aplikację\u00A0na biurko i spróbuj ponownie.\nDzięki.",
				"Em alguns dos computadores MacOS mais antigos, este launcher pode não funcionar correctamente se o bundle da app não estiver localizado diretamente no teu ambiente de trabalho, devido às permissões de escrita de ficheiros.\nSe encontrares algum problema, por favor move o bundle da app para o teu ambiente de trabalho e tenta novamente.\nObrigado."
				);

			// Index 49. This key shares the unix_ prefix with index 46. The French text ends with
			// a period that the other languages do not have, and that period is stored as written.
			AddRow ("unix_desktopWarning_dontShowAgain",
				"Don't show again",
				"Ne plus afficher.",
				"No volver a mostrar",
				"Non mostrare più",
				"Nie pokazuj ponownie",
			    "Não mostrar novamente"
				);

			// Index 50, the last row. The key begins with a digit, which is allowed because keys
			// are ordinary strings and not C# identifiers.
			AddRow ("32b_warning",
				"You're running this program on a 32 bits computer.\nThe version of this program for this kind of computers is still experimental and may give several errors and/or crashes.\nIf you encounter any problem, it's very important that you report it to the development team.\nYou can locate them in the linked Discord server.\nThank you.",
				"Vous exécutez ce programme sur un ordinateur 32 bits.\nLa version de ce programme pour ce type d'ordinateur est encore expérimentale et peut donner plusieurs erreurs et / ou crashs.\nSi vous rencontrez un problème, il est très important que vous le signaliez à l'équipe de développement.\nVous pouvez les contacter dans le serveur Discord lié.\nMerci.",
				"Estás ejecutando este programa en un ordenador de 32 bits.\nLa versión del programa para este tipo de ordenadores es aún experimental y puede causar varios errores y/o bloqueos.\nAnte cualquier problema, es muy importante que se informe de ello al equipo de desarrollo.\nPuedes localizarlos en el servidor de Discord vinculado.\nGracias.",
				"Stai eseguendo questo programma su un computer a 32 bit.\nLa versione di questo programma per questo tipo di computer è ancora sperimentale e potrebbe generare svariati errori e/o crashes.\nSe dovessi incontrare alcun tipo di problema, è molto importante che tu lo segnali al team di sviluppo.\nPuoi trovare i link di riferimento nel server di Discord.\nGrazie.",
				"Ten program został uruchomiony na 32-bitowym systemie operacyjnym.\n32-bitowa wersja programu jest eksperymentalna i może zawierać wiele błędów i/lub się zawieszać.\nJeśli natrafisz na jakiś problem, bardzo ważne jest, abyś zgłosił go zespołowi deweloperskiemu.\nMożesz nas znaleźć na załączonym serwerze Discord.\nDzięki.",
				"Estás a executar este programa num computador 32 bits.\nA versão deste programa para esses tipos de computadores ainda é experimental e pode retornar vários erros e/ou fechamentos.\nSe encontrares qualquer problema, é muito importante que o reportes para a equipa de desenvolvimento.\nPodes encontrá-los no servidor Discord anexado.\nObrigado."
				);
		}

		/// <summary>
		/// Returns the Row registered under in_RowString, or null when the key is unknown. It first
		/// checks membership with Contains, then finds the position with IndexOf and reads that
		/// same position from Rows. Both calls scan the list and use ordinal, case-sensitive
		/// equality, so one lookup over the 51 keys can take up to 102 string comparisons. For
		/// example, "quitQuestion" sits at index 5 and returns Rows[5], while "QuitQuestion" fails
		/// the first check.
		/// </summary>
		public Row GetRow(string in_RowString)
		{
			// The variable stays null unless the key is found, so the early return below hands
			// back null.
			Row ret = null;
			// A null key also fails this check as long as no null key is stored. The logged
			// message then shows an empty pair of quotes, because concatenating null with strings
			// yields an empty string in its place.
			if (!rowIDs.Contains(in_RowString))
			{
				// The problem is reported as an error in Unity's log instead of being thrown, so
				// execution continues and the caller receives null. A caller that uses the result
				// without checking for null will fail later, at that point of use.
				Debug.LogError("\""+in_RowString+"\" is not a member of the \"Popups\" IDs enumeration.");
				return ret;
			}
			// IndexOf returns the first match, so when a key is duplicated only the earliest row
			// can be reached. The position is valid for Rows as long as both lists were filled in
			// step by AddRow. If Rows were shorter than the key list, this indexer would throw
			// ArgumentOutOfRangeException.
			ret = Rows[rowIDs.IndexOf(in_RowString)];
			return ret;
		}
		
		/// <summary>
		/// Appends one key and one Row in the same call, which is what keeps the two lists aligned.
		/// It does not check whether the key already exists, so a repeated ID is stored twice and
		/// GetRow never returns the later row. None of the arguments is checked for null.
		/// </summary>
		private void AddRow(string ID,
		                    string en,
		                    string fr,
							string es,
							string it,
							string pl,
							string pt
		                    )
		{
			// Both lists grow by exactly one entry in each completed call, so their lengths are
			// equal again after every AddRow returns.
			rowIDs.Add(ID);
			// The ID is also passed to the Row constructor as its first argument, followed by the
			// six texts in the same language order as this method's parameters.
			Rows.Add(new Row(ID,en,fr,es,it,pl,pt));
		}

		/// <summary>
		/// The first read of this property accesses NestedDB, which runs its type initializer and
		/// therefore the private constructor once. Every later read returns that same object.
		/// </summary>
		public static Popups Instance { get { return NestedDB.instance; } }
		/// <summary>
		/// Because NestedDB declares a static constructor, even an empty one, the type is
		/// initialized only when NestedDB is first accessed, which ties creation of the table to
		/// the first read of Instance. The runtime runs a type initializer only once and makes
		/// other threads wait until it finishes, so simultaneous first reads still produce just one
		/// Popups.
		/// </summary>
		private class NestedDB { static NestedDB() { } internal static readonly Popups instance = new Popups(); }
	}
}
