import java.io.IOException;
import java.util.ArrayList;
import java.util.List;

/** Test data: a classic class compiled with javac --release 8 -g. */
public class Classic implements Runnable, Comparable<Classic> {
    public static final int ANSWER = 42;
    static final long BIG = 1234567890123L;
    protected volatile float ratio = 1.5f;
    private transient double precise = 2.718281828;
    private final List<String> names = new ArrayList<>();

    public static void main(String[] args) throws Exception {
        Classic c = new Classic();
        c.names.add("Hello from Classic");
        for (String n : c.names) {
            System.out.println(n);
        }
        System.out.println(c.pick(args.length) + " " + c.lookup(1000) + " " + BIG + " " + c.ratio + " " + c.precise);
        try {
            c.fail();
        } catch (IOException e) {
            System.out.println("caught " + e.getMessage());
        } finally {
            System.out.println("done");
        }
    }

    String pick(int i) {
        switch (i) {
            case 0: return "zero";
            case 1: return "one";
            case 2: return "two";
            default: return "many";
        }
    }

    int lookup(int key) {
        switch (key) {
            case 10: return 1;
            case 1000: return 2;
            case 100000: return 3;
            default: return -1;
        }
    }

    @Deprecated
    void fail() throws IOException {
        throw new IOException("expected");
    }

    public void run() {
    }

    public int compareTo(Classic other) {
        return 0;
    }
}
