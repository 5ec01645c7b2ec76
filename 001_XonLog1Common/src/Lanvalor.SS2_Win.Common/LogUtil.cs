using Serilog;

using System.Runtime.CompilerServices;


namespace Lanvalor.SS2_Win.Common
{
    /// <summary>
    /// ロギングに関するユーティリティクラス
    /// </summary>
    public static class LogUtil
    {
        /// <summary>
        /// Prefix joined in front of every caller template. Serilog binds arguments to named
        /// placeholders by position, so TypeName and MemberName always take the first two
        /// arguments, and the caller's own placeholders take the rest in the order they appear. The
        /// ':l' format writes these strings without the quotes Serilog otherwise puts around string
        /// values. With type 'Foo', member 'Bar', template 'Count={Count}' and value 3, the message
        /// reads 'Foo::Bar() Count=3'. The trace methods pass an empty template, which leaves
        /// 'Foo::Bar() ' with a trailing space. With 'Begin--&gt;' it reads 'Foo::Bar()
        /// Begin--&gt;'.
        /// </summary>
        private const string LogHeader = @"{TypeName:l}::{MemberName:l}() ";


        #region Public methods

        /// <summary>
        /// アプリケーション起動時に1度だけ行う、ロギングのセットアップ
        /// </summary>
        /// <param name="companyName">AppData配下に作成される会社名フォルダー</param>
        /// <param name="productName">AppData配下に作成される製品名フォルダー</param>
        /// <param name="prefix">書き出しファイル名のプレフィックス</param>
        /// <param name="isDebugBuild">Debugビルドかどうか。DebugOutputに対するトレース有効化の判定に使用する</param>
        public static void Setup(string companyName, string productName, string prefix, bool isDebugBuild)
        {
            // Only null and empty are replaced; a prefix of spaces is kept as given and becomes
            // the start of the file name.
            if (string.IsNullOrEmpty(prefix))
            {
                // With this default the files are named log-{Date}.txt under the Log folder.
                prefix = "log";
            }

            // The prefix part is interpolated, but '{Date}' comes from a separate verbatim literal
            // joined with '+', so C# leaves the braces alone; inside the interpolated string they
            // would be read as a C# expression. The RollingFile sink replaces {Date} with the
            // current day in yyyyMMdd form and starts a new file when the day changes. With prefix
            // 'app' the pattern is
            // <LocalApplicationData>\companyName\productName\Log\app-{Date}.txt. Path.Combine
            // throws if companyName or productName is null, so both are required.
            var logPath = System.IO.Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                companyName, productName, "Log", $"{prefix}-" + @"{Date}.txt");

            // The culture object is taken once here and kept for the logger's lifetime; later
            // changes to CurrentCulture do not reach it. In .NET custom date patterns '/' and ':'
            // stand for the culture's date and time separators, so 'yyyy/MM/dd HH:mm:ss' prints
            // other separators under cultures that define them differently. Numbers and dates
            // passed as property values are formatted with this same culture.
            var formatProvider = System.Globalization.CultureInfo.CurrentCulture;
            Log.Logger = isDebugBuild
                // デバッグビルドの場合の条件 (デバッガ出力も生成する)
                ? new LoggerConfiguration()
                    .Enrich.WithThreadId()
                    .MinimumLevel.Verbose()
                    .WriteTo.Trace(
                        outputTemplate: @"{Timestamp:yyyy/MM/dd HH:mm:ss} [{Level:u3}] ({ThreadId:00}) {Message}{NewLine}{Exception}",
                        formatProvider: formatProvider
                    )
                    .WriteTo.Logger(lc =>
                        lc
                            .ReadFrom.AppSettings()
                            .WriteTo.RollingFile(
                                logPath,
                                outputTemplate: @"{Timestamp:yyyy/MM/dd HH:mm:ss} [{Level:u3}] ({ThreadId:00}) {Message}{NewLine}{Exception}",
                                formatProvider: formatProvider,
                                fileSizeLimitBytes: 1L * 1024 * 1024 * 1024,
                                retainedFileCountLimit: 10
                            )
                    )
                    .CreateLogger()

                // リリースビルドの場合の条件
                : new LoggerConfiguration()
                    .Enrich.WithThreadId()
                    .ReadFrom.AppSettings()
                    .WriteTo.RollingFile(
                        logPath,
                        outputTemplate: @"{Timestamp:yyyy/MM/dd HH:mm:ss} [{Level:u3}] ({ThreadId:00}) {Message}{NewLine}{Exception}",
                        formatProvider: formatProvider,
                        fileSizeLimitBytes: 1L * 1024 * 1024 * 1024,
                        retainedFileCountLimit: 10
                    )
                    .CreateLogger()
           ;

            // The entry assembly is the executable that started the process, so a library calling
            // Setup still reports the host program's name and version.
            var asm = System.Reflection.Assembly.GetEntryAssembly();
            // ManifestModule.Name is the module's file name without its folder, e.g. 'App.exe'.
            var exeName = asm.ManifestModule.Name;
            // This is the assembly version from the assembly identity, not the file version.
            var version = asm.GetName().Version;

            // Written right after the logger is replaced, so each run starts with a recognizable
            // line. It is at Information level, so it appears only when the configured minimum is
            // Information or lower.
            Log.Information(@"=== Application Start ===");
            // Bit and BuildOption are joined without a space, so a 64-bit Debug process shows
            // '64bit(Debug)' and a Release one '64bit'. CommandLine is the full command line as
            // the process received it, including the executable path.
            Log.Information(@"{ExeName:l}: Version={Version:l} {Bit:l}{BuildOption:l} CommandLine={CommandLine:l}", 
                exeName, version,
                System.Environment.Is64BitProcess ? "64bit" : "32bit",
                isDebugBuild ? "(Debug)" : "",
                System.Environment.CommandLine
            );
            // OS bitness is reported separately from process bitness, so a 32-bit process on a
            // 64-bit OS shows 32bit on the previous line and 64bit here.
            Log.Information(@"OperatingSystem: Version={Version:l} {Bit:l}", 
                System.Environment.OSVersion.VersionString,
                System.Environment.Is64BitOperatingSystem ? "64bit" : "32bit"
            );
        }


        /// <summary>
        /// アプリケーション終了時に1度だけ行う、ロギングのシャットダウン処理
        /// </summary>
        public static void Shutdown()
        {
            // Must come before CloseAndFlush; after it the global logger is silent and this line
            // would be dropped.
            Log.Information(@"=== Application End ===");

            // Flushes and disposes the configured logger, closing the log file, and resets
            // Log.Logger to a silent logger. Any LogUtil call after this returns at the IsEnabled
            // check without writing anything.
            Log.CloseAndFlush();
        }
        #endregion


        #region Log-trace method wrappers

        /// <summary>
        /// メソッドトレースをログ出力する。出力結果は 「TypeName::memberName() 」 となる
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="memberName">メソッド名</param>
        public static void TraceMethod(this ILogEnabled self
            , [CallerMemberName] string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, "", memberName);


        /// <summary>
        /// メソッドトレースをログ出力する。出力結果は 「TypeName::memberName() Begin-->」 となる
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="memberName">メソッド名</param>
        public static void TraceMethodEnter(this ILogEnabled self, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, "Begin-->", memberName);


        /// <summary>
        /// メソッドトレースをログ出力する。出力結果は 「TypeName::memberName() <----End」 となる
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="memberName">メソッド名</param>
        public static void TraceMethodExit(this ILogEnabled self, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, "<----End", memberName);


        /// <summary>
        /// HRESULTを取得してログ出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="errorCode">HRESULT</param>
        /// <param name="interfaceName">インターフェース名</param>
        /// <param name="methodName">メソッド名</param>
        /// <param name="bThrow">Trueの場合は例外をthrowする</param>
        /// <param name="memberName">ログを書いた場所のメソッド名</param>
        /// <exception cref="System.Runtime.InteropServices.COMException">ErrorCodeがエラーだった場合</exception>
        public static void CheckHResult(this ILogEnabled self, int errorCode, string interfaceName, string methodName, bool bThrow, 
            [CallerMemberName] string memberName = "")
        {
            // HRESULTs use the sign bit to mark failure, so zero and every positive code,
            // including success codes other than zero, return here with no log entry and no
            // exception. Only negative values reach the lines below.
            if (errorCode >= 0)
                return;

            // The exception is built before logging so the same instance is attached to the log
            // entry and, when bThrow is true, thrown. Its message names the interface and method,
            // and its ErrorCode holds the HRESULT. It has not been thrown when it is logged, so
            // the logged exception has no stack trace. The thrown instance receives one at the
            // throw below.
            var ex = new System.Runtime.InteropServices.COMException($"{interfaceName}::{methodName} failed.", errorCode);
            // The three placeholders bind in order to interfaceName, methodName and errorCode, and
            // memberName goes last as the header's member. X8 prints the int as eight hex digits
            // of its two's-complement bits, so -1 appears as FFFFFFFF. The entry is written at
            // Error level whether or not bThrow is set.
            WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, ex, @"{InterfaceName:l}::{MethodName:l}() failed. HRESULT={ErrorCode:X8}", interfaceName, methodName, errorCode, memberName);

            // With bThrow false the failure is only logged and execution continues in the caller.
            // With bThrow true the caller gets a COMException whose ErrorCode equals errorCode.
            if (bThrow)
                throw ex;
        }


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose(this ILogEnabled self, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, messageTemplate, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T>(this ILogEnabled self, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T0, T1>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T0, T1, T2>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose(this ILogEnabled self, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, exception, messageTemplate, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T>(this ILogEnabled self, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T0, T1>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T0, T1, T2>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Verbose, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug(this ILogEnabled self, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Debug, messageTemplate, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T>(this ILogEnabled self, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Debug, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T0, T1>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Debug, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T0, T1, T2>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Debug, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug(this ILogEnabled self, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Debug, exception, messageTemplate, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T>(this ILogEnabled self, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Debug, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T0, T1>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Debug, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T0, T1, T2>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Debug, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation(this ILogEnabled self, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Information, messageTemplate, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T>(this ILogEnabled self, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Information, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T0, T1>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Information, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T0, T1, T2>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Information, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation(this ILogEnabled self, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Information, exception, messageTemplate, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T>(this ILogEnabled self, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Information, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T0, T1>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Information, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T0, T1, T2>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Information, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning(this ILogEnabled self, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Warning, messageTemplate, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T>(this ILogEnabled self, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Warning, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T0, T1>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Warning, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T0, T1, T2>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Warning, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning(this ILogEnabled self, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Warning, exception, messageTemplate, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T>(this ILogEnabled self, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Warning, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T0, T1>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Warning, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T0, T1, T2>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Warning, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError(this ILogEnabled self, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, messageTemplate, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T>(this ILogEnabled self, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T0, T1>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T0, T1, T2>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError(this ILogEnabled self, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, exception, messageTemplate, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T>(this ILogEnabled self, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T0, T1>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T0, T1, T2>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Error, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal(this ILogEnabled self, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Fatal, messageTemplate, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T>(this ILogEnabled self, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Fatal, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T0, T1>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Fatal, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T0, T1, T2>(this ILogEnabled self, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Fatal, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal(this ILogEnabled self, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Fatal, exception, messageTemplate, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T>(this ILogEnabled self, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Fatal, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T0, T1>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Fatal, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="self">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T0, T1, T2>(this ILogEnabled self, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(self.GetType().Name, Serilog.Events.LogEventLevel.Fatal, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);

        #endregion



        #region specific Type Informations

        /// <summary>
        /// メソッドトレースをログ出力する。出力結果は 「TypeName::memberName() 」 となる
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="memberName">メソッド名</param>
        public static void TraceMethod(this System.Type selfType, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, "", memberName);


        /// <summary>
        /// メソッドトレースをログ出力する。出力結果は 「TypeName::memberName() Begin-->」 となる
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="memberName">メソッド名</param>
        public static void TraceMethodEnter(this System.Type selfType, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, "Begin-->", memberName);


        /// <summary>
        /// メソッドトレースをログ出力する。出力結果は 「TypeName::memberName() <----End」 となる
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="memberName">メソッド名</param>
        public static void TraceMethodExit(this System.Type selfType, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, "<----End", memberName);


        /// <summary>
        /// HRESULTを取得してログ出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="errorCode">HRESULT</param>
        /// <param name="interfaceName">インターフェース名</param>
        /// <param name="methodName">メソッド名</param>
        /// <param name="bThrow">Trueの場合は例外をthrowする</param>
        /// <param name="memberName">ログを書いた場所のメソッド名</param>
        /// <exception cref="System.Runtime.InteropServices.COMException">ErrorCodeがエラーだった場合</exception>
        public static void CheckHResult(this System.Type selfType, int errorCode, string interfaceName, string methodName, bool bThrow, 
            [CallerMemberName] string memberName = "")
        {
            // Counterpart for static code, where there is no instance to pass. As in the instance
            // overload, a zero or positive code returns with no side effects.
            if (errorCode >= 0)
                return;

            // Built before logging for the same reason as in the instance overload: one object
            // serves both the log entry and the optional throw.
            var ex = new System.Runtime.InteropServices.COMException($"{interfaceName}::{methodName} failed.", errorCode);
            // The type name comes from selfType.Name, which for a generic type carries the arity
            // suffix, e.g. 'Cache`1', and for a nested type is only the inner name. The
            // ILogEnabled overloads use the runtime type of the instance instead, so a derived
            // class logs its own name there.
            WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, ex, @"{InterfaceName:l}::{MethodName:l}() failed. HRESULT={ErrorCode:X8}", interfaceName, methodName, errorCode, memberName);

            // The instance thrown is the one already logged, so the caller's exception and the log
            // entry carry the same message and ErrorCode.
            if (bThrow)
                throw ex;
        }


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose(this System.Type selfType, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, messageTemplate, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T>(this System.Type selfType, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T0, T1>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T0, T1, T2>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose(this System.Type selfType, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, exception, messageTemplate, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T>(this System.Type selfType, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T0, T1>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Verboseレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogVerbose<T0, T1, T2>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Verbose, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug(this System.Type selfType, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Debug, messageTemplate, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T>(this System.Type selfType, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Debug, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T0, T1>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Debug, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T0, T1, T2>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Debug, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug(this System.Type selfType, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Debug, exception, messageTemplate, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T>(this System.Type selfType, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Debug, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T0, T1>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Debug, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Debugレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogDebug<T0, T1, T2>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Debug, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation(this System.Type selfType, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Information, messageTemplate, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T>(this System.Type selfType, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Information, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T0, T1>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Information, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T0, T1, T2>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Information, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation(this System.Type selfType, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Information, exception, messageTemplate, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T>(this System.Type selfType, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Information, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T0, T1>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Information, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Informationレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogInformation<T0, T1, T2>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Information, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning(this System.Type selfType, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Warning, messageTemplate, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T>(this System.Type selfType, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Warning, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T0, T1>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Warning, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T0, T1, T2>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Warning, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning(this System.Type selfType, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Warning, exception, messageTemplate, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T>(this System.Type selfType, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Warning, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T0, T1>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Warning, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Warningレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogWarning<T0, T1, T2>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Warning, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError(this System.Type selfType, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, messageTemplate, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T>(this System.Type selfType, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T0, T1>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T0, T1, T2>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError(this System.Type selfType, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, exception, messageTemplate, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T>(this System.Type selfType, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T0, T1>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Errorレベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogError<T0, T1, T2>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Error, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal(this System.Type selfType, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Fatal, messageTemplate, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T>(this System.Type selfType, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Fatal, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T0, T1>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Fatal, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T0, T1, T2>(this System.Type selfType, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Fatal, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal(this System.Type selfType, System.Exception exception, string messageTemplate, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Fatal, exception, messageTemplate, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T>(this System.Type selfType, System.Exception exception, string messageTemplate, T propertyValue, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Fatal, exception, messageTemplate, propertyValue, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T0, T1>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Fatal, exception, messageTemplate, propertyValue0, propertyValue1, memberName);


        /// <summary>
        /// Fatal?レベルのログを出力する
        /// </summary>
        /// <param name="selfType">自スレッド情報。thisを使用すること。</param>
        /// <param name="exception">例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログ出力プロパティ</param>
        /// <param name="propertyValue1">ログ出力プロパティ</param>
        /// <param name="propertyValue2">ログ出力プロパティ</param>
        /// <param name="memberName">メソッド名</param>
        public static void LogFatal<T0, T1, T2>(this System.Type selfType, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName]  string memberName = "")
            => WriteLog(selfType.Name, Serilog.Events.LogEventLevel.Fatal, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2, memberName);

        #endregion


        #region Private utilities

        /// <summary>
        /// ターゲット型はジェネリック表記だが、出力時の最大引数個数制限を回避するための、引数指定なしのログ出力処理
        /// </summary>
        /// <param name="typeName">ターゲット型の名前</param>
        /// <param name="level">ログレベル</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        private static void WriteLog(string typeName,
                                    Serilog.Events.LogEventLevel level, string messageTemplate, string memberName)
        {
            // Returning before the concatenation below means a disabled level costs no string
            // building and no argument capture. Before Setup and after Shutdown, Log.Logger is
            // Serilog's silent logger, for which no level is enabled, so every wrapper is a no-op
            // at those times.
            if (!Log.IsEnabled(level))
                return;

            // typeName and memberName must be passed first and in this order, to match TypeName
            // and MemberName in LogHeader; swapping them swaps the two names on every line.
            // memberName is filled by CallerMemberName at the call site, so a constructor shows as
            // '.ctor' and a property accessor as the property name. This overload supplies no
            // further arguments, so any placeholder in the caller's template is rendered as its
            // raw '{Name}' text.
            Log.Write(level, LogHeader + messageTemplate, typeName, memberName);
        }


        /// <summary>
        /// ターゲット型はジェネリック表記だが、出力時の最大引数個数制限を回避するための、引数1個のログ出力処理
        /// </summary>
        /// <param name="typeName">ターゲット型の名前</param>
        /// <param name="level">ログレベル</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログに記入する追加情報</param>
        /// <param name="memberName">メソッド名</param>
        private static void WriteLog<T>(string typeName,
                                    Serilog.Events.LogEventLevel level, string messageTemplate, T propertyValue, string memberName)
        {
            // The check asks the root logger. In a Release build its level comes from app
            // settings, and with no minimum-level key Serilog's default is Information, so Verbose
            // and Debug calls stop here.
            if (!Log.IsEnabled(level))
                return;

            // With the two header values this is a three-argument call, which matches Serilog's
            // largest generic Write overload, so propertyValue is not boxed into an object array.
            // The caller's template should hold exactly one placeholder for it.
            Log.Write(level, LogHeader + messageTemplate, typeName, memberName, propertyValue);
        }


        /// <summary>
        /// ターゲット型はジェネリック表記だが、出力時の最大引数個数制限を回避するための、引数2個のログ出力処理
        /// </summary>
        /// <param name="typeName">ターゲット型の名前</param>
        /// <param name="level">ログレベル</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログに記入する追加情報</param>
        /// <param name="propertyValue1">ログに記入する追加情報</param>
        /// <param name="memberName">メソッド名</param>
        private static void WriteLog<T0, T1>(string typeName,
                                    Serilog.Events.LogEventLevel level, string messageTemplate, T0 propertyValue0, T1 propertyValue1, string memberName)
        {
            // A level that passes the root but is filtered later by a sink, such as the file
            // sub-logger in a Debug build, still goes through the capture below and is only
            // dropped afterwards.
            if (!Log.IsEnabled(level))
                return;

            // Four arguments exceed Serilog's generic Write overloads, which stop at three, so
            // this form and the three-value forms go through the params object[] overload and box
            // value types. The caller's placeholders bind to propertyValue0 and propertyValue1 in
            // the order they appear in the template, not by name.
            Log.Write(level, LogHeader + messageTemplate, typeName, memberName, propertyValue0, propertyValue1);
        }


        /// <summary>
        /// ターゲット型はジェネリック表記だが、出力時の最大引数個数制限を回避するための、引数3個のログ出力処理
        /// </summary>
        /// <param name="typeName">ターゲット型の名前</param>
        /// <param name="level">ログレベル</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログに記入する追加情報</param>
        /// <param name="propertyValue1">ログに記入する追加情報</param>
        /// <param name="propertyValue2">ログに記入する追加情報</param>
        /// <param name="memberName">メソッド名</param>
        private static void WriteLog<T0, T1, T2>(string typeName,
                                    Serilog.Events.LogEventLevel level, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, string memberName)
        {
            // The caller still evaluates its argument expressions before calling; only Serilog's
            // capture and rendering of them is skipped when the level is off.
            if (!Log.IsEnabled(level))
                return;

            // Five arguments: the header pair first, then the three values in template order.
            // Three is the most values these wrappers forward, so a template needing more has no
            // overload here.
            Log.Write(level, LogHeader + messageTemplate, typeName, memberName, propertyValue0, propertyValue1, propertyValue2);
        }


        /// <summary>
        /// ターゲット型はジェネリック表記だが、出力時の最大引数個数制限を回避するための、引数0個のログ出力処理
        /// </summary>
        /// <param name="typeName">ターゲット型の名前</param>
        /// <param name="level">ログレベル</param>
        /// <param name="exception">発生した例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="memberName">メソッド名</param>
        private static void WriteLog(string typeName,
                                    Serilog.Events.LogEventLevel level, System.Exception exception, string messageTemplate, string memberName)
        {
            // A disabled level drops the exception as well; nothing is rethrown or otherwise
            // surfaced from these overloads.
            if (!Log.IsEnabled(level))
                return;

            // The exception goes into Serilog's exception slot rather than the argument list, so
            // it uses none of the positional arguments. The {Exception} token in the output
            // templates set in Setup prints it after the message line.
            Log.Write(level, exception, LogHeader + messageTemplate, typeName, memberName);
        }


        /// <summary>
        /// ターゲット型はジェネリック表記だが、出力時の最大引数個数制限を回避するための、引数1個のログ出力処理
        /// </summary>
        /// <param name="typeName">ターゲット型の名前</param>
        /// <param name="level">ログレベル</param>
        /// <param name="exception">発生した例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue">ログに記入する追加情報</param>
        /// <param name="memberName">メソッド名</param>
        private static void WriteLog<T>(string typeName,
                                    Serilog.Events.LogEventLevel level, System.Exception exception, string messageTemplate, T propertyValue, string memberName)
        {
            if (!Log.IsEnabled(level))
                return;

            // Argument order is the same as in the exception-free one-value form: header pair,
            // then propertyValue. The exception stays separate from that positional list.
            Log.Write(level, exception, LogHeader + messageTemplate, typeName, memberName, propertyValue);
        }


        /// <summary>
        /// ターゲット型はジェネリック表記だが、出力時の最大引数個数制限を回避するための、引数2個のログ出力処理
        /// </summary>
        /// <param name="typeName">ターゲット型の名前</param>
        /// <param name="level">ログレベル</param>
        /// <param name="exception">発生した例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログに記入する追加情報</param>
        /// <param name="propertyValue1">ログに記入する追加情報</param>
        /// <param name="memberName">メソッド名</param>
        private static void WriteLog<T0, T1>(string typeName,
                                    Serilog.Events.LogEventLevel level, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, string memberName)
        {
            if (!Log.IsEnabled(level))
                return;

            // Header pair, then propertyValue0 and propertyValue1, with the exception held apart.
            // This goes through the params object[] overload like its exception-free counterpart.
            Log.Write(level, exception, LogHeader + messageTemplate, typeName, memberName, propertyValue0, propertyValue1);
        }


        /// <summary>
        /// ターゲット型はジェネリック表記だが、出力時の最大引数個数制限を回避するための、引数3個のログ出力処理
        /// </summary>
        /// <param name="typeName">ターゲット型の名前</param>
        /// <param name="level">ログレベル</param>
        /// <param name="exception">発生した例外オブジェクト</param>
        /// <param name="messageTemplate">ログメッセージ</param>
        /// <param name="propertyValue0">ログに記入する追加情報</param>
        /// <param name="propertyValue1">ログに記入する追加情報</param>
        /// <param name="propertyValue2">ログに記入する追加情報</param>
        /// <param name="memberName">メソッド名</param>
        private static void WriteLog<T0, T1, T2>(string typeName,
                                    Serilog.Events.LogEventLevel level, System.Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, string memberName)
        {
            if (!Log.IsEnabled(level))
                return;

            // Widest form: exception, header pair and three values. Any change to LogHeader's
            // placeholder count must be matched in every WriteLog overload.
            Log.Write(level, exception, LogHeader + messageTemplate, typeName, memberName, propertyValue0, propertyValue1, propertyValue2);
        }
        #endregion
    }
}
