/*
 * Shows a help page for one section of the app, chosen by the Sezione value passed to the
 * constructor. The constructor loads the XAML, hides the system navigation bar, and then runs one
 * switch. Each case sets an HTML description and a title image, and some cases also set a colour
 * scheme and a back icon. On Android most cases also report a named view to Google Analytics.
 * After the switch, the page background is copied from the container's final colour, and the Back
 * handler closes the page by popping the modal stack if it holds any page, and the navigation
 * stack if not.
 */
using System;
using Plugin.GoogleAnalytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : ContentPage
    {
        /// <summary>
        /// Only forwards to the base class. The call must stay so that Xamarin.Forms still lays out
        /// the page's children when its size changes.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            // Width and height go on to the base unchanged, and the override adds no logic of its
            // own. Any size-based adjustment added later belongs after this call, so that the
            // children already have their new bounds when it runs.
            base.OnSizeAllocated(width, height);

        }

        /// <summary>
        /// Builds the whole page from the section passed in: the text, the title image, and for
        /// some sections the colours, the back icon and an analytics view. A Sezione value with no
        /// case below leaves every element as the XAML declares it.
        /// </summary>
        public InfoPage(Sezione sezione)
        {
            // Must run first, because the named elements used below (Description, TitleImage,
            // AbsoluteContainer, MainGrid, Adv, BackButton) are only assigned inside it.
            InitializeComponent();
            // The page draws its own back image in the top row, so the system navigation bar is
            // hidden.
            NavigationPage.SetHasNavigationBar(this, false);
            // Each case sets Description.Text as an HTML fragment using <br/>, <b>, <i> and <p>.
            // The text is shown in an HtmlLabel, so markup here is kept as markup, not escaped.
            switch (sezione)
            {
                // The first six cases (Gioca to Messaggio) only describe the small games. Because
                // they leave the colours alone, the closing BackgroundColor assignment copies
                // whatever colour AbsoluteContainer received from the XAML.
                case Sezione.Gioca:
                    // The text is built from several literals joined with +. Words are separated
                    // only by the spaces left at the end or start of each piece, so removing one
                    // of those spaces runs two words together in the displayed text.
                    Description.Text = "Lo smartphone che hai in mano può aiutarti a giocare! <br/><br/>" +
                        "Può diventare un dado(o anche tre dadi) utile per un gioco da tavolo, un pulsante da schiacciare con " +
                        "suoni divertenti, ti può aiutare a scegliere quale giocatore inizia un gioco, ti permette di scrivere" +
                        " messaggi in grande a tutto schermo o si può trasformare in un righello utile per la tua prossima creazione.<br/><br/>" +
                        " E assieme ai tuoi amici, utilizzando più smartphone contemporaneamente, chissà cosa si potrebbe inventare...<br/>";
                    // A plain string converts implicitly to an ImageSource, so this names an image
                    // resource bundled with the app, not a file path.
                    TitleImage.Source = "gioca_label";
                    // Views are only ever sent on Android, so no other platform reports anything
                    // from this page. Each view name is the exact key that appears in the
                    // statistics, trailing space included. Changing even that space starts a new,
                    // separate entry.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Gioca ");
                    // Every non-empty case ends with break because C# does not allow one case
                    // section to fall through into the next. Leaving one out stops the file from
                    // compiling, rather than running the next case.
                    break;
                // This case and the ones after it, up to Messaggio, set no colours and no back
                // icon. They keep what the XAML and the platform give by default.
                case Sezione.Dado:
                    // Two <br/> tags in a row leave an empty line between paragraphs, and the text
                    // closes with a single <br/>. The shake gesture is only described here, and
                    // this page reads no sensor.
                    Description.Text = "Hai perso il dado del tuo gioco di società preferito oppure ti serve un dado per inventarne uno? <br/><br/>" +
                        "Con Lancia Dado puoi scegliere di personalizzare il colore del dado e il numero di dadi che ti servono.Ti " +
                        "basterà poi scuotere il telefono(una bella shakerata) per lanciare il dado.<br/><br/> E ora...corri a giocare!<br/>";
                    // Image names do not follow the enum names: Dado uses "lancia_label", Buzz
                    // uses "schiaccia_label" and Centimetro uses "misura_label". To find which
                    // asset a section shows, search for the string, not the section name.
                    TitleImage.Source = "lancia_label";
                    // The game views follow the pattern "Info - Gioco <name> ", while the overview
                    // case above sends "Info - Gioca ". These are separate keys, so renaming
                    // either one splits its numbers from the existing history.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Gioco Dado ");
                    break;
                case Sezione.Buzz:
                    // This literal holds typographic apostrophes and an ellipsis character instead
                    // of plain ASCII. The source must stay in an encoding that keeps them, or the
                    // page shows broken characters.
                    Description.Text = "Il Buzz è il bottone da schiacciare quando hai finito un’attività giocosa. Può esserti utile per un gioco da tavolo o anche per inventarti un percorso ad ostacoli in casa...  il primo che riesce a schiacciare il Buzz vince! <br/><br/>" +
                        " E se anche un tuo amico ha installato l’app CALTARIX, potete giocare con più Buzz assieme e inventare delle challenge personalizzate, utilizzando magari i diversi suoni che puoi selezionare.<br/><br/>" +
                        "Che vinca il… dito più veloce!<br/>";
                    TitleImage.Source = "schiaccia_label";
                    // As in the other cases, the platform check comes before the Tracker call, so
                    // on iOS or any other platform nothing is sent and the call is never reached.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Gioco Buzz ");
                    break;
                // This case sets text and title only and sends no analytics view.
                case Sezione.Centimetro:
                    // The text speaks of centimetres and inches, but this page does no measuring.
                    // It only describes the tool, so changing a unit in the text has no effect on
                    // the ruler itself.
                    Description.Text = "Ti è venuta in mente una creazione geniale e non hai un righello sotto mano? Puoi usare il tuo smartphone per misurare, in centimetri o in pollici.<br/><br/>" +
                        " Oppure la sua precisione millimetrica ti può tornare" +
                        " utile quando devi confrontare delle piccole distanze, per qualche lavoretto da fare in casa o ancora per prendere l’altezza delle figure o delle doll della tua collezione del cuore!<br/>";
                    TitleImage.Source = "misura_label";
                    break;
                case Sezione.Comincia:
                    // Some pieces end straight after a full stop with no space, for example
                    // "indicata.Poi". The text shows exactly as written, so a missing space also
                    // appears on screen.
                    Description.Text = "Non sapete decidervi su chi inizierà per primo la vostra prossima sfida? Fate girare la freccia tappandoci sopra e sarà lei " +
                        "a scegliere il giocatore che inizia, " +
                        "ovvero quello più vicino alla direzione indicata.Poi potete procedere in senso orario o ancora usare la freccia " +
                        "per scegliere il giocatore successivo. <br/><br/>E ora dovete solo… iniziare a giocare!<br/>";
                    TitleImage.Source = "comincia_label";
                    // Comincia reports "Info - Gioco Comincia ", which fits the same "Gioco"
                    // pattern as Dado and Buzz.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Gioco Comincia ");
                    break;
                // Like Centimetro, this case sends no analytics view.
                case Sezione.Messaggio:
                    // This is the longest of the game texts. It uses only <br/> breaks, so the
                    // HtmlLabel lays it out the same way as the cases above.
                    Description.Text = "Un messaggio scritto bello in grande può sempre tornare utile! Puoi avvisare qualcuno quando non puoi " +
                        "parlare, puoi inventare dei giochi con parole da indovinare, puoi usarlo per tenere un punteggio, puoi scriverti un appunto " +
                        "veloce o un qualcosa che ti devi ricordare.<br/><br/> Scrivi il testo che vuoi mostrare su schermo(più breve sarà, più grande" +
                        " sarà), scegli i colori, il tipo di scritta e se vuoi aggiungere un effetto flashante, puoi " +
                        "attivare la funzione shake del telefono.<br/><br/> Sfrutta tutta la dimensione del tuo schermo, in orizzontale oppure in verticale!<br/>";
                    TitleImage.Source = "scrivi_label";

                    break;


                // Sections from Home onwards also pick a colour scheme. AbsoluteContainer gets the
                // darker shade. MainGrid and Adv share a lighter one, so the ad row blends into
                // the scrolling text.
                case Sezione.Home:
                    // The markup includes an image tag that names a bundled resource through href
                    // instead of a URL. How it renders depends on HtmlLabel.
                    Description.Text = "<b>CALTARIX</b>, <i>Giochi per bambini e ragazzi</i>, è un canale YouTube dedicato al Toy reviewing, ovvero all’unboxing, alle prove e alle recensioni di giocattoli. <b>E noi siamo una famiglia giocherellona.</b> <br/> " +
                "<img href='family_caltarix' /> <br/> " +
                "Papà Marco ha iniziato a fare video spiegando i giochi che si inventava quando faceva l’educatore. Poi sono nati" +
                " Luca e Sofia, in casa sono arrivati un sacco di giocattoli, e anche le sfide con mamma Chiara. <br/> " +
                "Con questa app <b>puoi vedere i video CALTARIX e puoi giocare</b>, utilizzando lo smartphone come supporto per i tuoi giochi o come strumento per inventarne di nuovi. <br/> " +
                "E se sei un CALTARIX fan puoi <b>inviare le tue fan art</b>, curiosare nella galleria di quelle già inviate o ancora seguire CALTARIX su Instagram o Facebook, dove puoi contattarci e scriverci un messaggio personale.";
                    // "caltarix" is the title image for three cases: Home, Privacy and Termini.
                    // Renaming the asset means updating all three.
                    TitleImage.Source = "caltarix";
                    // For example, 60,182,252 outside against 106,199,253 inside. Every channel of
                    // the inner colour is higher, so the text area is lighter than the frame. The
                    // int overload of FromRgb takes each channel in the range 0–255.
                    AbsoluteContainer.BackgroundColor = Color.FromRgb(60, 182, 252);
                    // Color.FromRgb converts each 0–255 channel into the 0–1 range that Color
                    // stores. For example, 106 becomes about 0.416, so the values here can be
                    // compared directly with those in a design tool.
                    MainGrid.BackgroundColor = Color.FromRgb(106, 199, 253);
                    // Adv gets exactly the same triple as MainGrid. If only one of the two is
                    // edited, the ad row shows a visible band of a different shade under the text.
                    Adv.BackgroundColor = Color.FromRgb(106, 199, 253);
                    // The back icon is chosen per colour scheme: "back_home" for the blue and
                    // orange sections, "back_fan" for the purple ones.
                    BackButton.Source = "back_home";
                    // Home is the only case with bold and italic markup plus an embedded image.
                    // Its view name is "Info - Home ", with the same trailing space as the earlier
                    // keys.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Home ");
                    break;
                // Guarda and Playlist use the same title image and the same orange scheme,
                // 255,151,51 outside and 255,169,86 inside.
                case Sezione.Guarda:
                    // The Guarda text refers to a favourites list. The list lives elsewhere, and
                    // nothing on this page reads or changes it.
                    Description.Text = "Scegli la categoria di giochi che ti piacciono di più oppure guarda tutti i video CALTARIX, dalle ultime novità giocose ai grandi classici.<br/><br/>" +
                        "Puoi anche salvare i video che preferisci in una lista di preferiti che potrai rivedere e aggiornare quando vorrai.<br/>";
                    TitleImage.Source = "guarda_caltarix";
                    // The orange scheme follows the same pattern as blue: every channel inside is
                    // at least as high as outside. Red stays at 255 in both, and only green and
                    // blue rise (151 to 169, 51 to 86).
                    AbsoluteContainer.BackgroundColor = Color.FromRgb(255, 151, 51);
                    MainGrid.BackgroundColor = Color.FromRgb(255, 169, 86);
                    Adv.BackgroundColor = Color.FromRgb(255, 169, 86);
                    BackButton.Source = "back_home";
                    // The blank line and break below are the only things between this case and
                    // Playlist. The two cases are written out separately instead of sharing a case
                    // label, because they send different view names.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Guarda ");

                    break;
                case Sezione.Playlist:
                    Description.Text = "";
                    TitleImage.Source = "guarda_caltarix";
                    AbsoluteContainer.BackgroundColor = Color.FromRgb(255, 151, 51);
                    MainGrid.BackgroundColor = Color.FromRgb(255, 169, 86);
                    Adv.BackgroundColor = Color.FromRgb(255, 169, 86);
                    BackButton.Source = "back_home";
                    // Playlist keeps its own key, "Info - Playlist ", so its views are counted
                    // apart from Guarda even though both show the same title and colours.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Playlist ");

                    break;
                // Privacy reuses the Home title and blue colours.
                case Sezione.Privacy:
                    Description.Text = "";
                    TitleImage.Source = "caltarix";
                    // This is the same blue pair as Home (60,182,252 outside, 106,199,253 inside),
                    // typed out again instead of shared.
                    AbsoluteContainer.BackgroundColor = Color.FromRgb(60, 182, 252);
                    MainGrid.BackgroundColor = Color.FromRgb(106, 199, 253);
                    Adv.BackgroundColor = Color.FromRgb(106, 199, 253);
                    BackButton.Source = "back_home";
                    // The Privacy view is counted under its own key, separate from Home, even
                    // though it shows the Home title.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Privacy ");
                    break;
                // The full terms text is shown to users. It is built from many concatenated
                // literals, and each numbered clause starts with <br/><br/> or <br/><br/><br/> for
                // spacing. Edits here change what users are told they accept.
                case Sezione.Termini:
                    // The terms text contains a web address written as plain text, not inside an
                    // anchor tag. Whether it can be tapped depends on how HtmlLabel handles bare
                    // text.
                    Description.Text = "Marco Bianchi, con sede legale in Udine, partita IVA 00000000000, indirizzo e-mail info@famigliaplay.example, (di seguito il “Titolare”) rende disponibile a tutti gli Utenti la possibilità di accedere e utilizzare l’applicazione CALTARIX - Giochi per bambini e ragazzi (di seguito “Applicazione” ) di sua esclusiva titolarità, che offre una piattaforma per visualizzare i video del canale YouTube CALTARIX, per trasformare lo smartphone in uno strumento di gioco e per inviare immagini di fan art CALTARIX. (di seguito “Prodotti” o singolarmente “Prodotto”). " +
                                       "<br/><br/>Si prega di leggere attentamente i presenti termini e condizioni (di seguito le “Condizioni”) prima di utilizzare l’Applicazione. Utilizzando l’Applicazione, l’Utente accetta le Condizioni e si impegna a rispettarle. In caso contrario, l’Utente non può utilizzare l’Applicazione." +
                                       "<br/><br/>Il Titolare potrà modificare o semplicemente aggiornare, in tutto o in parte, le Condizioni. Le modifiche e gli aggiornamenti saranno vincolanti non appena pubblicati sull’Applicazione. L’Utente è pertanto invitato a visionare le Condizioni ad ogni accesso all’Applicazione e si consiglia di stamparne una copia per future consultazioni." +
                                       "<br/><br/>1. Contenuti inviati dagli Utenti" +
                                       "<br/><br/>L’Utente può caricare sull’Applicazione materiale, contenuti o informazioni (di seguito i “Contenuti” o singolarmente il “Contenuto”), purché il Contenuto non sia illecito (ovvero osceno, intimidatorio, diffamatorio, pornografico, abusivo, o a qualsiasi titolo illegale, o violi la privacy, i diritti di proprietà intellettuale e/o industriale del Titolare e/o di terzi) o non sia in altro modo lesivo nei confronti del Titolare e/o terzi o deplorevole e non contenga virus, propaganda politica, sollecitazione commerciale, e-mail di massa o qualunque altra forma di spamming." +
                                       "<br/><br/>Il Titolare, pur non essendo in grado di assicurare un controllo puntuale sui Contenuti ricevuti, si riserva il diritto di cancellare, spostare, modificare quelli che, a sua discrezionale giudizio, appaiono illeciti, abusivi, diffamatori, osceni o lesivi del diritto d’autore e dei marchi o in ogni caso inaccettabili." +
                                       "<br/><br/>È vietato utilizzare un indirizzo di posta elettronica che non sia di titolarità dell’Utente, utilizzare i dati personali e le credenziali di altro Utente al fine di appropriarsi della sua identità, o in altro modo dichiarare il falso sull’origine dei Contenuti." +
                                       "<br/><br/>L’Utente si impegna a non utilizzare termini violenti o che discriminino sulla base della razza, religione, genere, inclinazioni sessuali, disabilità fisiche o mentali e altro. L’uso di linguaggio violento sarà motivo per la sospensione immediata e per l’espulsione dall’Applicazione. " +
                                       "<br/><br/>Senza l’espressa autorizzazione, l’Utente deve astenersi dal diffondere o distribuire con ogni mezzo Contenuti che contengano offerte a contenuto commerciale di qualsiasi natura. " +
                                       "<br/><br/>L’Utente prende atto e accetta che i Contenuti inviati per interagire con l’Applicazione (a titolo esemplificativo e non esaustivo, per inviare commenti, esprimere opinioni, partecipare a sondaggi ed iniziative, inviare immagini o file video e audio) possono essere modificati, rimossi o pubblicati dal Titolare. L’Utente concede al Titolare un diritto illimitato di uso non esclusivo sui Contenuti inviati dall’Utente, senza limitazioni di aree geografiche. Il Titolare potrà pertanto, direttamente o tramite terzi di sua fiducia, utilizzare, modificare, copiare, trasmettere, estrarre, pubblicare, distribuire, eseguire pubblicamente, diffondere, creare opere derivate, ospitare, indicizzare, memorizzare, annotare, codificare, modificare ed adattare (includendo senza limitazioni il diritto di adattare per la trasmissione con qualsiasi modalità di comunicazione) in qualsiasi forma o con qualsiasi strumento attualmente conosciuto o che verrà in futuro inventato, ogni Contenuto (inclusi immagini, messaggi,<br/>" +
                                       "anche audio e video), che dovesse essere inviato dall’Utente, anche per il tramite di terzi." +
                                       "<br/><br/>In relazione ai Contenuti inviati, l’Utente rinuncia pertanto a ogni diritto materiale e morale che possa vantare come autore anche rispetto alle modifiche apportate dal Titolare a tali contenuti e nel caso in cui le modifiche non siano gradite o accettate dall’autore stesso.<br/><br/>" +
                                       " I Contenuti inviati non verranno restituiti e rimarranno di proprietà del Titolare che rimane dunque esentato da ogni responsabilità nei confronti degli Utenti per la perdita, modifica o distruzione del Contenuto trasmesso." +
                                       "<br/><br/>L’Utente garantisce altresì che i contenuti sono inviati all’Applicazione tramite il suo account da maggiori di età. Per i minorenni, l’invio di Contenuti dovrà essere vagliato e autorizzato dagli esercenti la potestà di genitore." +
                                       "<br/><br/><br/>2. Diritti di Proprietà Industriale e Intellettuale" +
                                       "<br/><br/>Il Titolare dichiara di essere titolare e/o licenziatario di tutti i diritti di proprietà intellettuale relativi e/o afferenti all’Applicazione e/o ai materiali e contenuti disponibili sull’Applicazione. L’Utente potrà utilizzare l’Applicazione e i materiali e contenuti ivi presenti solo per uso personale e non commerciale. Le presenti Condizioni non concedono all’Utente alcuna licenza d’uso relativa all’Applicazione e/o a singoli contenuti e/o materiali ivi disponibili. Ogni altro utilizzo o riproduzione dell’Applicazione o dei materiali o dei contenuti ivi presenti è severamente vietato." +
                                       "<br/><br/>Tutti i marchi, figurativi o nominativi e tutti gli altri segni, nomi commerciali, marchi di servizio, marchi denominativi, denominazioni commerciali, illustrazioni, immagini, loghi che appaiono nell’Applicazione sono e rimangono di titolarità esclusiva del Titolare o dei suoi licenziatari e sono protetti dalle leggi vigenti sui marchi e dai relativi trattati internazionali." +
                                       "<br/><br/>Eventuali riproduzioni in qualunque forma dei testi esplicativi e dei contenuti dell’Applicazione, qualora non autorizzate, saranno considerate violazioni del diritto proprietà intellettuale ed industriale del Titolare." +
                                       "<br/><br/>3. Esclusione della Garanzia" +
                                       "<br/><br/> L’Applicazione viene fornita 'così come è' e “come è disponibile” e il Titolare non fornisce alcuna garanzia esplicita o implicita in relazione all’Applicazione, né fornisce alcuna garanzia che l’Applicazione potrà soddisfare le esigenze degli Utenti o che non avrà mai interruzioni o sarà priva di errori o che sarà priva di virus o bug." +
                                       "<br/><br/>Il Titolare si adopererà per assicurare che l’Applicazione sia disponibile ininterrottamente 24 ore al giorno, ma non potrà in alcun modo essere ritenuto responsabile se, per qualsiasi motivo, l’Applicazione non fosse accessibile e/o operativa in qualsiasi momento o per qualsiasi periodo. L’accesso all’Applicazione può essere sospeso temporaneamente e senza preavviso in caso di guasto del sistema, manutenzione, riparazioni o per ragioni del tutto estranee alla volontà del Titolare o per eventi di forza maggiore." +
                                       "<br/><br/><br/>4. Limitazione della Responsabilità" +
                                       "<br/><br/> L’Utente si impegna a mantenere indenne e a manlevare il Titolare (nonché le eventuali società dallo stesso controllate o affiliate, i suoi rappresentanti, collaboratori, consulenti, amministratori, agenti, licenziatari, partner e dipendenti), da qualsiasi obbligo o responsabilità, incluse le eventuali spese legali sostenute per difendersi in giudizio, che dovessero sorgere a fronte di danni provocati ad altri Utenti o a terzi, in relazione ai Contenuti caricati, alla violazione dei termini di legge o dei termini delle presenti Condizioni. " +
                                       "<br/><br/>Pertanto, il Titolare non sarà responsabile per:" +
                                       "<br/><br/>1. eventuali perdite che non siano conseguenza diretta della violazione del Contratto da parte del Titolare;" +
                                       "<br/><br/>2. ogni perdita di opportunità commerciale e qualsiasi altra perdita, anche indiretta, eventualmente subita dall’Utente (quali, a titolo esemplificativo e non esaustivo, perdite commerciali, perdita di ricavi, introiti, profitti o risparmi presunti, perdita di contratti o di relazioni commerciali, perdita della reputazione o del valore di avviamento, etc.);" +
                                       "<br/><br/>3. danni o perdite derivanti da interruzioni o malfunzionamenti dell’Applicazione dovuti ad eventi di forza maggiore o, comunque, ad eventi imprevisti ed imprevedibili e, comunque, indipendenti dalla volontà ed estranei alla sfera di controllo del Titolare quali, a titolo esemplificativo e non esaustivo, guasti o interruzioni alle linee telefoniche o elettriche, alla rete internet e/o comunque ad altri strumenti di trasmissione, indisponibilità di siti web, scioperi, eventi naturali, virus ed attacchi informatici, interruzioni nell’erogazione di prodotti, servizi o applicazioni di terze parti;" +
                                       "<br/><br/>4. errato o inidoneo utilizzo dell’Applicazione da parte degli Utenti o di terzi;" +
                                       "<br/><br/>5. l’emissione di documenti fiscali errati a causa di errori relativi ai dati forniti dall’utente, essendo quest’ultimo l’unico responsabile del corretto inserimento. In nessun caso il limite di responsabilità del Titolare potrà essere superiore al doppio del costo pagato dall’utente per il servizio utilizzato." +
                                       "<br/><br/><br/>5. Collegamento a siti di terzi" +
                                       "<br/><br/>L’Applicazione potrebbe contenere collegamenti a siti di terzi. Il Titolare non esercita alcun controllo su di essi e, pertanto, non è in alcun modo responsabile per i contenuti di questi siti." +
                                       "<br/><br/>Alcuni di questi collegamenti potrebbero rinviare a siti di terzi che forniscono servizi attraverso l’Applicazione. In questi casi, ai singoli servizi si applicheranno le condizioni generali per l’uso del sito e per la fruizione del servizio predisposte dai terzi, rispetto alle quali il Titolare non assume alcuna responsabilità." +
                                       "<br/><br/><br/> 6. Forza maggiore" +
                                       "<br/><br/>Il Titolare non potrà essere considerato responsabile per il mancato o ritardato adempimento delle proprie obbligazioni qui previste, per circostanza al di fuori del controllo ragionevole e prevedibile del Titolare. L’adempimento delle obbligazioni da parte del Titolare ai sensi delle presenti Condizioni si intenderà sospeso per il periodo in cui si verificano gli Eventi di Forza Maggiore. Il Titolare compirà qualsiasi atto in suo potere al fine di individuare soluzioni che consentano il corretto adempimento alle proprie obbligazioni nonostante la persistenza di Eventi di Forza Maggiore." +
                                       "<br/><br/>7. Rinuncia" +
                                       "<br/>Nessuna rinuncia da parte di ciascuna parte ad un articolo delle presenti Condizioni sarà efficace a meno che non sia espressamente dichiarato di essere una rinuncia e viene comunicata per iscritto." +
                                       "<br/><br/><br/>8. Invalidità di singole clausole" +
                                       "<br/><br/>Qualora una qualsiasi disposizione delle presenti Condizioni risultasse illegale o non valida, essa non verrà considerata come parte delle Condizioni Generali e questo non influirà sulle disposizioni rimanenti che continueranno ad essere valide nella misura massima consentita dalla legge." +
                                       "<br/><br/><br/>9. Modifica" +
                                       "<br/><br/>Il Titolare si riserva la facoltà di modificare, in qualsiasi momento, le presenti Condizioni dandone specifico preavviso sull’Applicazione. L’Utente prende atto e accetta che eventuali modifiche alle presenti Condizioni si applicheranno agli ordini inviati dagli Utenti dopo la data di comunicazione di modifica delle Condizioni." +
                                       "<br/><br/><br/>10. Privacy" +
                                       "<br/><br/>La tutela e il trattamento dei dati personali avverrà in conformità all’Informativa Privacy, che può essere consultata alla pagina https://www.iubenda.com/privacy-policy/POLICY_ID" +
                                       "<br/><br/><br/>11. Legge applicabile e foro competente" +
                                       "<br/><br/>Le presenti Condizioni e tutte le controversie in merito ad esecuzione, interpretazione e validità del presente contratto sono soggette alla legge italiana e alla competenza esclusiva del tribunale del luogo in cui ha sede il Titolare.<br/>";
                    // Same title, colours and back icon as Home and Privacy. Keep them equal if
                    // the Home scheme changes.
                    TitleImage.Source = "caltarix";
                    // These three colour lines repeat the Home values literally. A change to the
                    // blue scheme has to be made in Home, Privacy and here.
                    AbsoluteContainer.BackgroundColor = Color.FromRgb(60, 182, 252);
                    MainGrid.BackgroundColor = Color.FromRgb(106, 199, 253);
                    Adv.BackgroundColor = Color.FromRgb(106, 199, 253);
                    BackButton.Source = "back_home";
                    // This is the only view name with several words after the dash. Its trailing
                    // space is part of the key, just as in the earlier cases.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Termini e condizioni ");
                    break;
                // Fan and Gallery share the purple scheme, 102,45,145 outside and 167,115,221
                // inside, with the "back_fan" icon.
                case Sezione.Fan:
                    // The Fan text describes taking photos and links to social profiles. This page
                    // only shows the description, and those actions happen on other pages.
                    Description.Text = "Se sei un CALTARIX fan e vuoi inviare una tua creazione a tema CALTARIX, qui potrai scattare una foto con il tuo smartphone " +
                        "per poi entrare a far parte della galleria di immagini di tutte le fan art inviate.<br/><br/>" +
                        "Trovi anche il collegamento alla pagina Facebook e al profilo Instagram CALTARIX, dove puoi contattarci e inviarci un messaggio diretto.<br/>";
                    TitleImage.Source = "fan_label";
                    // In the purple scheme each channel also rises from outside to inside: 102 to
                    // 167, 45 to 115, 145 to 221. So, like blue and orange, the inner area is
                    // always the lighter one.
                    AbsoluteContainer.BackgroundColor = Color.FromRgb(102, 45, 145);
                    MainGrid.BackgroundColor = Color.FromRgb(167, 115, 221);
                    Adv.BackgroundColor = Color.FromRgb(167, 115, 221);
                    // "back_fan" is the only alternative back icon. Every other case that sets
                    // BackButton.Source uses "back_home", and cases that set nothing keep the icon
                    // from the XAML.
                    BackButton.Source = "back_fan";
                    // Fan and Gallery send the same view name, so the statistics count them
                    // together.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Fan ");
                    break;
                case Sezione.Gallery:
                    // The storage time and the ordering described here are text only. This
                    // constructor does not read the gallery, so the text must be kept in step with
                    // the gallery code by hand.
                    Description.Text = "Guarda le Fan Art CALTARIX e scopri le creazioni che sono state inviate dai fan. Puoi ispirarti per " +
                        "realizzare qualcosa di simile oppure pensare di fare qualcosa di completamente nuovo!" +
                        "<br/>Le Fan Art sono ordinate in modo cronologico, in cima vedrai quindi le ultime arrivate." +
                        " Scorri verso il basso per caricare le Fan Art inviate in precedenza. Le Fan Art che ci mandate sono " +
                        "tantissime e nell'App abbiamo spazio per tenerle come minimo per 2 mesi, poi le conserveremo con cura e privacy nei nostri archivi. " +
                        "Non c'è un limite alle Fan Art CALTARIX che puoi inviare.<br/>";
                    // Gallery sets the same title, colours and back icon as Fan, line for line.
                    // The only difference between the two cases is the description text.
                    TitleImage.Source = "fan_label";
                    AbsoluteContainer.BackgroundColor = Color.FromRgb(102, 45, 145);
                    MainGrid.BackgroundColor = Color.FromRgb(167, 115, 221);
                    Adv.BackgroundColor = Color.FromRgb(167, 115, 221);
                    BackButton.Source = "back_fan";
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Fan ");
                    // After this break the remaining cases (Ruota to Sino) set no
                    // BackButton.Source. They show whichever back icon the XAML declares.
                    break;
                // From here on the cases set text, title and analytics only, so the colours stay
                // as the XAML declares them.
                case Sezione.Ruota:
            // The limits quoted in this text (15 choices, 30 stored wheels) are plain text.
            // Nothing on this page checks them against the wheel settings.
            Description.Text = "<p>Usa la Mystery Wheel per fare una scelta: falla partire schiacciando il bottone centrale e attendi il suo magico verdetto.</p>" +
                "<p>Cliccando sulla rotella puoi personalizzare la ruota nei colori e nelle scelte per " +
                "adattarla alle sfide che inventi: puoi inserire fino a un massimo di 15 diverse scelte e tenere in memoria 30 diverse ruote.</p>" +
                "<p>Dopo che la ruota ha scelto hai due possibilità:<br/><br/>- se clicchi escludi la prossima volta che giri la ruota la scelta uscita in quella sessione di gioco " +
                "sarà disattivata e non si potrà ripresentare;" +
                "<br/><br/>- se clicchi ricomincia la prossima volta che giri la ruota troverai attive tutte le scelte, anche quelle uscite in precedenza.<br/><br/>E ora Gira la ruota per scoprire che cosa ti aspetta!<br/></p>";
                    // Ruota and RuotaSettings share the "mystery_wheel" title, while RuotaCrea has
                    // its own "crea_ruota_title".
                    TitleImage.Source = "mystery_wheel";
                    // The wheel view names still end in a space, like the earlier ones. From
                    // RuotaCrea onward the keys have no trailing space, so neither group can be
                    // trimmed or padded without losing its history.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Ruota ");
                    break;
                case Sezione.RuotaSettings:
                    // From the wheel cases on, the text is made of <p> blocks instead of <br/>
                    // breaks. Paragraph spacing then comes from how HtmlLabel renders <p>, so
                    // mixing both styles in one text can give uneven gaps.
                    Description.Text = "<p>Qui puoi scegliere se la tua ruota sarà silenziosa oppure farà il mitico suono della ruota della fortuna. Puoi scegliere anche la velocità " +
                        "della tua Mystery Wheel: più lenta per creare suspense, più veloce per challenge mozzafiato.</p><p>Cliccando Crea una ruota puoi realizzare una ruota tutta tua personalizzando le scelte.</p><p>" +
                        "Infine trovi la lista delle ruote di esempio dell'app CALTARIX e di quelle che hai realizzato.</p>";
                    TitleImage.Source = "mystery_wheel";
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Ruota Settings ");
                    break;
                // The limits written in the RuotaCrea text must match those in the wheel editor by
                // hand, because nothing links the two.
                case Sezione.RuotaCrea:
                    // The 15-choice and 25-character limits are text only here as well.
                    Description.Text = "<p>In questa sezione puoi creare una Mystery Wheel tutta tua: puoi iniziare dandole un nome (sarà la domanda a cui risponderà la ruota) " +
                        "e poi scegliendo un tema di colori. Ci sono anche i nostri preferiti!</p>" +
                        "<p>È il momento delle scelte: puoi inserire fino a un massimo di 15 scelte per ruota. Le puoi modificare, cancellare e quindi togliere ed " +
                        "aggiungere. Pensa a delle parole brevi per le scelte, hai un massimo di 25 caratteri: sarà più semplice leggere la risposta della ruota e " +
                        "il gioco sarà ancora più divertente.</p>";
                    TitleImage.Source = "crea_ruota_title";
                    // "Info - Crea ruota" has no trailing space and puts the verb first, unlike
                    // "Info - Ruota Settings ". The key is matched exactly as written.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Crea ruota");
                    break;
                case Sezione.Clessidra1:
                    // The Clessidra1 text puts the actions it names in bold. The controls it
                    // describes belong to the timer page, not to this one.
                    Description.Text = "<p>Usa la <b>Clessidra</b> per misurare il tempo di una sfida, come timer per una ricetta o per inventare un nuovo modo per farne un utilizzo giocoso con i tuoi amici e in famiglia. </p>" +
                        "<p><b>Clicca start per far partire la clessidra</b> che, se necessario, puoi mettere in pausa o far ricominciare prima della fine del tempo. </p>" +
                        "<p>Cliccando sulla rotella a lato <b>puoi impostare il tempo</b>, il suono di avviso quando finsice la sabbia e <b>cambiare il colore della sabbia che scorre</b>. </p>" +
                        "<p>E ora corri alla Clessidra, è tempo di giocare!</p>";
                    // Clessidra1 and Clessidra2 share "clessidra_title" and send the separate keys
                    // "Info - Clessidra1" and "Info - Clessidra2", with no space.
                    TitleImage.Source = "clessidra_title";
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Clessidra1");
                    break;
                case Sezione.Clessidra2:
                    // The last paragraph points to a download link lower on the screen. This
                    // constructor sets no link and no element other than the text, title and view.
                    Description.Text = "<p>Qui puoi personalizzare le impostazioni della tua clessidra: dal <b>tempo</b> del conto alla rovescia al <b>suono</b> che farà allo scadere del tempo fino al colore della sabbia che scorre. </p>" +
                        "<p>Puoi anche scegliere di non impostare nessun suono se vuoi che la clessidra sia silenziosa quando finisce il tempo a disposizione. Cliccando la freccia in alto a sinistra torni alla clessidra e la tua personalizzazione viene salvata automaticamente. </p>" +
                        "<p>Questa Clessidra è realizzata <b>in collaborazione con Sabbiarelli:</b> per disegnare e giocare con la sabbia colorata sul tuo dispositivo <b>prova a scaricare l’app</b> che trovi linkata qui in basso. È super divertente, gratuita ed è come sabbiarellare nella realtà.</p>";
                    TitleImage.Source = "clessidra_title";
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Clessidra2");
                    break;
                case Sezione.Battito:
                    // The text speaks of a saved record and three challenge times. Those belong to
                    // the game page, and nothing here reads them.
                    Description.Text = "<p>Dai il via al conto alla rovescia con le nostre voci di famiglia e, quando parte il countdown, divertiti a fare un rumore più volte che puoi. " +
                        "Ad esempio puoi provare a battere le mani più volte che puoi in 10 secondi. L'app salva il record, così puoi confrontarlo con quello di parenti e amici.</p>" +
                        "<p>Inventa nuove sfide con rumori e suoni che l'app CALTARIX conterà per te, scegli tra uno dei tre tempi di sfida, e gioca.</p>" +
                        "<p>Per giocare al meglio ti consigliamo di fare rumori in una stanza silenziosa, senza altre interferenze e suoni (non parlare mentre giochi). " +
                        "Scegli sempre sfide sicure condividendole con la tua famiglia e abbi cura delle persone e delle cose che ti circondano.</p>" +
                        "<p>Buon Gioco</p>";
                    TitleImage.Source = "battitempo_title";
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Battito");
                    break;
                // BattitoSettings shows the same text as Battito, word for word, and only the view
                // name differs. A wording change has to be copied into both cases.
                case Sezione.BattitoSettings:
                    Description.Text = "<p>Dai il via al conto alla rovescia con le nostre voci di famiglia e, quando parte il countdown, divertiti a fare un rumore più volte che puoi. " +
                        "Ad esempio puoi provare a battere le mani più volte che puoi in 10 secondi. L'app salva il record, così puoi confrontarlo con quello di parenti e amici.</p>" +
                        "<p>Inventa nuove sfide con rumori e suoni che l'app CALTARIX conterà per te, scegli tra uno dei tre tempi di sfida, e gioca.</p>" +
                        "<p>Per giocare al meglio ti consigliamo di fare rumori in una stanza silenziosa, senza altre interferenze e suoni (non parlare mentre giochi). " +
                        "Scegli sempre sfide sicure condividendole con la tua famiglia e abbi cura delle persone e delle cose che ti circondano.</p>" +
                        "<p>Buon Gioco</p>";
                    TitleImage.Source = "battitempo_title";
                    // "Info - Battito Settings" is kept apart from "Info - Battito", so the two
                    // pages are counted separately even though their text is the same.
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Battito Settings");
                    break;
                case Sezione.Sino:
                    // The count of answers in this text is plain text. Nothing here checks it
                    // against the sounds the game plays.
                    Description.Text = "<p>Tappa il bottone e divertiti a sentire i <b>Sì e i No della Famiglia CALTARIX</b>: usali in modo creativo per rispondere alle " +
                        "domande più pazze e fare scherzi in famiglia e con gli amici.</p>" +
                        "<p>Ci sono (a rotazione) 20 Sì e 20 No da scoprire con le voci di <b>Sofia, Luca, Chiara e Marco</b>.</p>";
                    TitleImage.Source = "si_no_title";
                    if (DeviceInfo.Platform == DevicePlatform.Android) GoogleAnalytics.Current.Tracker.SendView("Info - Sino");
                    // Sino is the last case and there is no default. A Sezione value not listed
                    // here leaves the switch with nothing set: the text, title, colours and icon
                    // stay as the XAML declares them, and no view is sent.
                    break;
            }

            // This runs after the switch so the page background matches whatever the chosen case
            // gave the container. It also covers any area the AbsoluteLayout does not fill. When a
            // case sets no colour, the container's default value is copied instead.
            BackgroundColor = AbsoluteContainer.BackgroundColor;
        }

        /// <summary>
        /// Closes the page through whichever stack holds pages right now. If any modal page is
        /// open, the top modal is popped; otherwise the top page of the navigation stack is popped.
        /// The returned task is not awaited, so the handler returns before the transition finishes.
        /// </summary>
        void Back(System.Object sender, System.EventArgs e)
        {
            // A page opened with PushModalAsync sits on the modal stack. For example, a count of 1
            // takes the first branch and PopModalAsync removes this page. A page opened with
            // PushAsync finds a count of 0, so PopAsync removes the top page of the navigation
            // stack instead.
            if (Navigation.ModalStack.Count > 0) Navigation.PopModalAsync();
            else Navigation.PopAsync();

        }
    }
}
